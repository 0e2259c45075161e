/*
 * Drives a GUN enemy that keeps its own health, stands aligned to the surface under it, aims its
 * arm at a target, fires through firerate, and follows the first member of any party it joins.
 * Start begins the Chase coroutine, whose timer raises attack and walk. FixedUpdate consumes walk
 * to start one Firerate run, and on other steps it picks a new target. Update counts hittime up
 * and turns health at or below zero into a single Death coroutine. Death knocks the body back
 * using the lastVelocity stored by OnCollisionEnter. Its dialogue moves through stages keyed on
 * p.events[1] and p.events[2].
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Random = UnityEngine.Random;


public class GunController : Being
{
    public Rigidbody rb;
    public bool alive = true;    
    public float defense;
    public float prevdamage;
    public Transform player;
    public float howclose;
    public GameObject blood;
    public AudioSource hitsound;
    public AudioSource reload;

    public bool statechase;
    public bool attack;

    public float dist;
    public float groundDistance;
    public LayerMask groundMask;
    public Transform groundCheck;

    public firerate firerate;

    public PlayerController playerscript;

    public bool walk;
    public bool ishit;
    public GameObject seeya;
    public bool jump;
    public Vector3 gotem;

    public float poise;

    public float hittime;
    /// <summary>
    /// Turns toward target about the vertical axis only. With no target, it turns fully toward
    /// interest, pitch included. Both cases then add a 90-degree turn about local Y, the same
    /// offset FixedUpdate uses when facing a target.
    /// </summary>
    void LookAt(){
        if(target!=null)
        {            
            var lookPos = target.position - transform.position;
            var rotation = Quaternion.LookRotation(lookPos).eulerAngles;
            transform.rotation = Quaternion.Euler(0, rotation.y, 0);
            transform.Rotate(0f,90,0f,Space.Self);
            rotation.z = 0;
        }
        else if(interest!=null)
        {
            
            var lookPos = interest.position - transform.position;
            var rotation = Quaternion.LookRotation(lookPos).eulerAngles;
            transform.rotation = Quaternion.Euler(rotation);
            transform.Rotate(0f,90,0f,Space.Self);
            rotation.z = 0;
        }
    }

    public float mindist;

    /// <summary>
    /// Every 5 seconds, if still alive, re-faces the target or interest and freezes rotation. That
    /// ends the loop and returns FixedUpdate to upright behaviour.
    /// </summary>
    IEnumerator Getup()
    {
        while(!rb.freezeRotation)
        {
            yield return new WaitForSeconds(5f);
            if(alive)
            {
                LookAt();
                rb.freezeRotation = true;
            }
        }
    }

    public GameObject[] enemys;
    /// <summary>
    /// Repeats while health is above zero: reload sound, a wait drawn from delay.x to delay.y, then
    /// attack and walk are raised, then a wait from half that range before attack drops. With delay
    /// (2,4) one cycle takes 2 to 4 seconds plus 1 to 2.
    /// </summary>
    IEnumerator Chase()
    {
        while(health>0)
        {
            // The reload sound plays only when a shot can follow: there is a target, it is
            // upright, and it is not mid-attack.
            if(target && rb.freezeRotation && !attack)
            reload.Play();
            yield return new WaitForSeconds(Random.Range(delay.x,delay.y));
            if(target && rb.freezeRotation)
            {
                attack = true;
                walk = true;
            }
            yield return new WaitForSeconds(Random.Range(delay.x/2,delay.y/2));
            attack = false;
        }
    }

    public Transform target;
    public GameObject[] objectofinterest;
    public Transform interest;
    public Vector3 vel;
    public bool shades;
    bool party;
    public Vector2 delay;
    /// <summary>
    /// Clears ishit 1.5 seconds after being started, if ishit was set.
    /// </summary>
    IEnumerator isHit()
    {
        while(ishit)
        {
            yield return new WaitForSeconds(1.5f);
            ishit = false;
        }
    }

    public Transform head;
    public GameObject mission;
    public Transform arm;
    public Transform[] feet;
    public Vector3[] ogfeet;
    public Transform body;
    public float animspeed;
    public Renderer rend;
    public void Jump()
    {
        while(jump)
        {            
            rb.AddForce(new Vector3(0,0 * Time.deltaTime,0));
            jump = false;
        }
    }

    public void feetAnim()
    {
        // Adding health to the time shifts the phase, so GUNs with different health do not step in
        // sync. Every sine's rate scales with speed over animspeed.
        var off = Time.time + health;
        for(int i=0;i<feet.Length;i++)
        {            
            // Indices 0 and 1 bob in local position at 0.0035 plus or minus 0.001, and ease their
            // rotation back to identity.
            if(i<=1)
            {
                feet[i].localPosition = (Mathf.Sin(off * rb.velocity.magnitude/animspeed + i*45)/1000 + 0.0035f)*Vector3.up;
                feet[i].rotation = Quaternion.Lerp(feet[i].rotation,Quaternion.identity,Time.deltaTime);
            }
            else if(i>5)
            {
                // Indices above 5 sway 15 degrees either side about the forward axis, each offset
                // by 15 per index in the sine's time argument.
                feet[i].localEulerAngles = ogfeet[i] + 15 * Mathf.Sin((off - i*15) * rb.velocity.magnitude/animspeed) * Vector3.forward;
            }
            else if((i+1)%2==0)
            {
                // Indices 3 and 5 swing 30 degrees either side about the right axis. At rest the
                // sine is 0, so they sit at their recorded angles.
                feet[i].localEulerAngles = ogfeet[i] + 30 * Mathf.Sin(off * rb.velocity.magnitude/animspeed) * Vector3.right;
            }
            else
            {
                // Indices 2 and 4 subtract 45 inside the sine, so they move out of step with 3 and
                // 5. At rest they hold at ogfeet plus 30·sin(-45), about -25.5 degrees, rather
                // than at ogfeet.
                feet[i].localEulerAngles = ogfeet[i] + 30 * Mathf.Sin((off) * rb.velocity.magnitude/animspeed - 45f) * Vector3.right;
            }
        }
    }


    
    /// <summary>
    /// Runs once, started by Update. It frees rotation and pushes opposite to the killing
    /// collision's lastVelocity, scaled by 30. After 1 second it spawns seeya at 2.5 scale and
    /// plays the death sound. 0.3 seconds later it leaves the party and interest lists, then
    /// destroys the object.
    /// </summary>
    IEnumerator Death()
    {
        statechase = false;
        rb.freezeRotation = false;
        rb.AddForce(-lastVelocity*30);
        
        yield return new WaitForSeconds(1f);
        Instantiate(seeya, this.transform.position, Quaternion.identity).transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);
        FindObjectOfType<AudioManager>().Play("GUNtodeath");
        yield return new WaitForSeconds(.3f);
        p.RemoveFromParty(transform);
        p.RemoveInterest(gameObject.transform);
        Destroy(gameObject);
    }

    private void OnCollisionEnter(Collision col) 
    {
        // hittime must reach 100 before a hit counts. It climbs by 1 per Update frame and by 100
        // per second in FixedUpdate; at a 0.02 fixed step the FixedUpdate part alone adds 2 per
        // step, reaching 100 in 50 steps.
        if(hittime>=100 && health>0)
        {
            float dmg = p.TakeDamage(col.gameObject, rb, defense, poise, "hit GUN", hitsound);
            health -= dmg;
            if(dmg > 2)
            {
                // Only hits above 2 damage restart the window, so light hits can land back to
                // back.
                hittime = 0;
            }   
        }
        
        if(health<=0)
        {

            // A killing blow from a player triggers the SMACK effect and credits the kill combo to
            // that player's index, once: alive is cleared on the next Update.
            if (alive && p.players.Any(play => play.gameObject == col.gameObject))
            {
                int i = Array.FindIndex(p.players, play => play.gameObject == col.gameObject);
                StartCoroutine(p.SMACK(i));
                p.players[i].d.SetCombo("kill " + id);
            }
            // Stored for Death's knock-back, which starts on the next Update now that health is at
            // or below zero.
            lastVelocity = p.FindVelocity(col.gameObject,rb);
            Debug.Log("killed!: " + lastVelocity);
        } 
    }

    void Start()
    {
        StartCoroutine(Chase());
        // Every later call on p depends on this lookup of the Preloader object.
        p = GameObject.Find("Preloader").GetComponent<PreLoader>();
        blood = p.blood;
        seeya = p.seeya;
        // Gives this instance its own copy of the first material, so changes to it do not reach
        // other renderers sharing the original.
        rend.material = Instantiate(rend.materials[0]);
        p.AddInterest(this.gameObject.transform);
        // Rest angles for feetAnim, which adds its swings to these.
        ogfeet = new Vector3[feet.Length];
        for(int i=0;i<feet.Length;i++)
            ogfeet[i] = feet[i].localEulerAngles;
    }

    // Update is called once per frame
    void Update()
    {
        // Counts frames here; FixedUpdate adds more, as described in OnCollisionEnter.
        hittime++;
        if(health<=0 && alive)
        {
            // alive is cleared right after, so Death starts only once.
            StartCoroutine(Death());
            alive = false;
        }
        isGrounded = Physics.CheckSphere(groundCheck.position, groundDistance, groundMask);        
    }

    void FixedUpdate()
    {
        // When upright, blends toward a rotation that lines up with downdirection and yaws toward
        // the target, with the same +90 as LookAt. Without a target the yaw eases toward 0.
        downdirection = getDownDirection();
        if(rb.freezeRotation)
        {            
            Quaternion surfaceRot = Quaternion.FromToRotation(transform.up,downdirection);
            var lookPos = Vector3.zero;
            if(target)
            {
                lookPos = Quaternion.LookRotation(target.position - transform.position).eulerAngles + new Vector3(0,90,0);                                
            }
            transform.rotation = Quaternion.Lerp(transform.rotation,surfaceRot*Quaternion.Euler(transform.eulerAngles.x,lookPos.y,transform.eulerAngles.z),Time.deltaTime*5);

           
            // The head turns toward the same angles less 30 in pitch and 90 in yaw; with no target
            // that is Euler(-30,-90,0).
            head.eulerAngles =  Quaternion.Lerp(head.rotation,Quaternion.Euler(lookPos - new Vector3(30,90,0)),Time.deltaTime).eulerAngles;
            // Extra pull along -up applies only when airborne. When tipped over, the pull follows
            // -downdirection instead.
            if(!isGrounded)
            rb.AddForce(gforce * Time.deltaTime * -transform.up); 
        }
        else
        {
            rb.AddForce(gforce * Time.deltaTime * -downdirection);
        }
        
        if(target)
        {
            // Force from target to self, in world space; speed is set to 0 once it joins a party.
            rb.AddForce((transform.position-target.position).normalized * speed);
            // The arm eases toward the angles p.LookAt returns for the target, at 10 times delta
            // time against the head's 1.
            arm.rotation = Quaternion.Lerp(arm.rotation,Quaternion.Euler(p.LookAt(target.position,arm.position,new Vector3(0,-90,-90))),Time.deltaTime*10);
        }
        else
        {
            arm.localEulerAngles = Vector3.zero;
        }

        // Nothing below runs unless some priority transform is within range.
        if(!p.priorities.Any(pri => Vector3.Distance(pri.position,transform.position) < range))
        {
            return;            
        }

        // Joining a party happens once: speed drops to 0, the party's members become the ignore
        // list passed to findClosest, and the target is cleared.
        if(p.parties.Any(party => party.Contains(transform)) && !party)
        {            
            speed = 0;
            if(ignore.Count == 0)
                ignore = Array.Find(p.parties.ToArray(), party => party.Contains(transform)).ToList();
            target = null;
            party = true;
        }

        if(party)
        {
            
            if(!player)
            {
                // The first party member becomes the one to follow.
                player = ignore[0];
            }
            else
            {

                // Further than 10 units away, it moves straight at that member at 50 units per
                // second, bypassing the rigidbody.
                if(Vector3.Distance(player.position,transform.position)>10)
                transform.position -= (transform.position-player.position).normalized* 50 * Time.deltaTime;
            }
        }

        if(alive)
        {
            feetAnim();
            // Dialogue stage used while p.events[1] is unset.
            if(!p.events[1])
            p.GenerateText(transform,
                "talk to GUN",
                new string[]{"I","Me","%","me"},
                new string[]{"can not be","will not be","won't be","can't be"},
                new string[]{"hacked","friend","compromised"});
            else if(!p.events[2])
            {
                // In the next stage the head is hidden by scaling it to zero and the mission
                // object is shown.
                if(head)
                    head.localScale = Vector3.zero;
                if(!mission.activeSelf)
                    mission.SetActive(true);
                // The challenge is set for player 0 only, in three waves of three catalogue[2]
                // enemies; reward event 2 ends this stage.
                if(p.SendText(transform,"talk to GUN",new string[]{"3"},new string[]{"3"},new string[]{"3"}))
                {
                    p.players[0].d.SetChallenge("boss",p.matcat[3],Mathf.Infinity,7,new string[]{"i am alive, i am breathing"},
                    new int[]{1000},p.maps[2],(Color.gray/2 + Color.blue/3 + Color.red/3),
                    new List<List<Being>>(){new List<Being>(){p.catalogue[2],
                        p.catalogue[2],p.catalogue[2]},new List<Being>(){
                    p.catalogue[2],p.catalogue[2],p.catalogue[2]},
                    new List<Being>(){p.catalogue[2],p.catalogue[2],p.catalogue[2]}},
                    rewards:new int[]{2});
                    for(int i=0;i<p.players.Length;i++)
                        p.ForceText(p.players[i],new string[]{"1354RR$RR@$@$$@$RRRRR$"});
                }                
            }
            else
            {  
                // After event 2, talk within range 5 uses forcefriend.
                p.SendText(transform,"talk to GUN",new string[]{"is this love?"},forcefriend: true, range: 5);
                
            }
            hittime += 100 * Time.deltaTime;
            if(rb.freezeRotation)
            {
                // walk, set by Chase, starts one Firerate coroutine and is consumed. On other
                // upright steps, findClosest is called again with the ignore list to choose the
                // target.
                if(walk)
                {
                    StartCoroutine(firerate.Firerate());
                    walk = false;
                }
                else
                {
                    target = p.findClosest(transform,null,ignore);
                }
            }
            else
            {
                // While tipped over, a Getup coroutine is started.
                StartCoroutine(Getup());
            }
        }
    }
}
