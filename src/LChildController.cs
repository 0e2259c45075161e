/*
 * Drives an enemy that crawls toward its closest target along a weaving path, circles it and
 * periodically lunges. If it has joined a party, it follows that party's first member. FixedUpdate
 * does the work after a range check against p.priorities: it picks targets, advances SineWave for
 * the weave, and switches between SnakeEyes (approach) and Circling (orbit, then the Attack
 * coroutine). When health drops below 1, it is launched once at the hall's boss or a player
 * through AttackControl. It then drains from the sentinel -10000 while its grandparent object
 * shrinks, and is destroyed below -10100. The tag is die33 while it flies as a projectile and
 * enemy otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class LChildController : Being
{
    public Rigidbody rb;

    public AudioSource hitsound;
    public AudioSource deathsound;
    public AudioSource flying;
    float dist;
    public float crawlspeed;
    public Vector3 vel;
    public bool statechase;
    public bool attack;
    public float groundDistance;
    public LayerMask groundMask;
    public Transform groundCheck;
    public PlayerController playerscript;
    
    public float prevdamage;
    public bool hit;
    public GameObject blood;
    public GameObject seeya;
    public float hittime;

    public float howclose = 15;
    public Transform target;
    public float mindist;
    public float radius;
    public GameObject[] enemys;
    /// <summary>
    /// Added to theta each FixedUpdate. Since SineWave uses sin(theta/2), the default repeats the
    /// weave about every 128 steps.
    /// </summary>
    public float thetaStep = 0.09817477f;
    public float theta;
    public float newXPos;
    public float xOffset;
    public float jumpheight = 500f;
    public Projectile attackcol;
    /// <summary>
    /// Counts upright FixedUpdate steps that have a target; Circling starts Attack once it reaches
    /// 200.
    /// </summary>
    public float attackbomb;
    GameObject currentclone;
    public bool circling;


    public float defense = 1;
    public float poise;
    public bool done;
    public Transform aim;
    public Transform player;
    public Renderer facemat;
    public AudioSource zoom;
    public bool alive = true;
    /// <summary>
    /// Yaw used by Circling. Each SnakeEyes step resets it to -90, and each circling step raises it
    /// by 0.5 degrees, so 360 steps turn it halfway round.
    /// </summary>
    public float newy = -90;
    public ParticleSystem particle;
    public bool bossspawned;

    /// <summary>
    /// The last player to land a counted hit, credited with a combo when the dead body later
    /// strikes another Being.
    /// </summary>
    public PlayerController lasthit;

    private void OnCollisionEnter(Collision col) 
    {
        // Hits count only once hittime reaches 100 (FixedUpdate adds 100 per second) and while
        // health is at least 1. Every counted hit restarts the window.
        if(hittime>=100 && health>=1)
        {
            PlayerController player = col.gameObject.GetComponent<PlayerController>();
            if(player != null)
            {
                lasthit = player;
            }
            health -= p.TakeDamage(col.gameObject, rb, defense, poise, "hit lostchild", hitsound);
            hittime = 0;
        }
        
        if(health<=0)
        {
            // The kill is credited once, to the player whose blow ended it.
            if (alive && p.players.Any(play => play.gameObject == col.gameObject))
            {
                int i = Array.FindIndex(p.players, play => play.gameObject == col.gameObject);
                StartCoroutine(p.SMACK(i));
                p.players[i].d.SetCombo("kill " + id);
            }
            alive = false;
            // Any later contact with a Being while dead, such as being launched into it, credits
            // lasthit with the reflect combo.
            Being be = col.gameObject.GetComponent<Being>();
            if(be != null && lasthit != null)
            {
                lasthit.d.SetCombo("reflect lost child into " + be.id);
            }
            
            zoom.Play();
        }

    }

    void Start()
    {
        // BeingAwake runs before any use of p below.
        BeingAwake();
        aim = GameObject.Find("aiminfront").transform;
        // The spit projectile comes from the preloader's poisonspit; Spit instantiates copies of
        // it.
        attackcol = p.poisonspit.GetComponent<Projectile>();
        facemat.materials[0] = Instantiate(facemat.materials[0]);
    }

    void FixedUpdate()
    {
        if(!p.priorities.Any(pri => Vector3.Distance(pri.position,transform.position) < range))
        {
            return;            
        }

        // The face colour eases toward red while tagged die33 and toward a blue-dominated mix
        // otherwise, at 10 times delta time per step.
        facemat.materials[0].SetColor("_MainColor",Vector4.Lerp(facemat.materials[0].GetColor("_MainColor"),(gameObject.tag == "die33" ? Color.red : (Color.blue + Color.red/3 + Color.green/3)),Time.deltaTime*10));
        target = p.findClosest(transform,null,ignore);

        // While in a party it stops crawling and takes the party as its ignore list once. It
        // closes on the first member at 25 units per second when more than 10 away.
        if(p.parties.Any(party => party.Contains(transform)))
        {                
            crawlspeed = 0;
            if(ignore.Count == 0)
            {
                ignore = Array.Find(p.parties.ToArray(), party => party.Contains(transform)).ToList();
                Debug.Log(ignore+ " " + ignore.Count);
            }
            if(!player)
            {
                player = ignore[0];
                Debug.Log(ignore[0].gameObject.name);
            }
            else
            {   
                if(Vector3.Distance(player.position,transform.position)>10)
                {                           
                    transform.position -= (transform.position-player.position).normalized* 25 * Time.deltaTime;
                }
                Debug.Log("chasing " + player.gameObject.name);
            }
        }

        p.GenerateText(transform,"talk to lostchild");
        hittime += 100 * Time.deltaTime;
        // The weave advances every step, whatever the state.
        SineWave();

        if(health>=1)
        {
            if(!rb.freezeRotation)
            {
                // GetUp refreezes rotation after 5 seconds if health is still at least 1.
                StartCoroutine(GetUp());
            }
            else
            {
                if(target)
                {
                    attackbomb ++;
                    if(!circling && target != null && !attack)
                    {
                        // Approach mode sets layer 13 and resets newy, so circling later starts
                        // from -90.
                        gameObject.layer = 13;
                        newy = -90;
                        SnakeEyes();
                    }
                    if(circling && target!= null && !attack)
                    {
                        gameObject.tag = "enemy";
                        Circling();
                    }
                }
            }
        }
        else
        {
            // First step with health below 1: health is copied to the grandparent Being, and a
            // launch target is chosen (the hall boss if there is one, otherwise via findClosest
            // given the hall's players). It is launched, and health is set to the -10000 sentinel
            // so this runs only once.
            if(health > -10000)
            {
                Transform launchtarget = null;
                transform.parent.parent.GetComponent<Being>().health = health;
                if(p.hall.isboss)
                {
                    launchtarget = p.hall.boss.transform;
                }
                else
                {
                    launchtarget = p.findClosest(transform,new Transform[0],p.hall.players.ToList());
                }
                gameObject.tag = "die33";
                if(launchtarget)
                    AttackControl(launchtarget);
                health = -10000;
                return;
            }
            
            
            gameObject.tag = "die33";  
            // Sound pitch follows speed: 20 units per second gives pitch 2.
            zoom.pitch = rb.velocity.magnitude/10;
            // Drains 50 per second from -10000, so the -10100 cut-off comes after about 2 seconds.
            // By then the grandparent has shrunk by about 0.1 on each axis.
            health -= Time.deltaTime * 50;
            transform.parent.parent.localScale -= Vector3.one/20 * Time.deltaTime;
            Debug.Log("mag: " + health);
            if(health < -10100)
            {
                transform.parent.parent.position -= Vector3.down * Time.deltaTime;
                p.RemoveFromParty(transform);
                // Destroying the grandparent also removes this object with it.
                Destroy(transform.parent.parent.gameObject);
            }
        }
    }

    IEnumerator GetUp()
    {
        while(!rb.freezeRotation)
        {
            yield return new WaitForSeconds(5f);
            if(health >= 1)
            {
                rb.freezeRotation = true;
            }
        }
    }


    /// <summary>
    /// newXPos swings between xOffset-16 and xOffset+16. SnakeEyes adds it to the tilt in full, and
    /// Circling adds a quarter of it.
    /// </summary>
    void SineWave()
    {
        newXPos = 16*Mathf.Sin(theta*0.5f) + xOffset;
        theta += thetaStep;
    }

    void SnakeEyes()
    {
        // Aims at a point 3 units along +x from the target, tilts by the weave and pushes along
        // local up. Coming within 3 units of that point switches to circling.
        var lookPos = new Vector3(target.position.x + 3,target.position.y,target.position.z);
        var rotation = Quaternion.LookRotation(lookPos - transform.position).eulerAngles;
        transform.rotation = Quaternion.Euler(rotation);
        transform.Rotate(xOffset + newXPos,90,90,Space.Self);        

        rb.AddForce(transform.up * crawlspeed);
        if(Vector3.Distance(lookPos, this.transform.position) < 3) {circling = true;}

    }


    void Circling()
    {
        var lookPos = new Vector3(target.position.x + 5,target.position.y,target.position.z);
        newy += 0.5f;
        // Orientation is rebuilt each step from newy, so the orbit comes from the yaw growing 0.5
        // degrees per step, with the weave tilting it in world space.
        var rotation = new Vector3(0,newy,90);
        transform.rotation = Quaternion.Euler(rotation);
        transform.Rotate(xOffset + newXPos/4,1,0,Space.World);   

        rb.AddForce(transform.up * crawlspeed); 
        
        // attackbomb keeps rising past 200, so each time attack clears while circling, Attack
        // starts again.
        if(attackbomb>=200)
        {
            if(target != null)
            {
                if(circling)
                {
                    StartCoroutine(Attack());
                    attack = true;                 
                }
            }
            else
            {
                attackbomb = 0;
            }
        }
        // Past 15 units, the next step goes back to SnakeEyes.
        if(Vector3.Distance(target.position,transform.position) > 15)
        {
            circling = false;
        }
    }
    /// <summary>
    /// The 90,90 turn after LookRotation points local up at the target. The 1000 pull along -up and
    /// the 4000 push along up therefore act along the line to it. die33 is set from the pull-back
    /// until 0.1 seconds after the push.
    /// </summary>
    IEnumerator Attack()
    {
        Debug.Log("launching");
        attack = true;
        done = false;
        yield return new WaitForSeconds(Random.Range(0,1));
        var lookPos = target.position - transform.position;
        var rotation = Quaternion.LookRotation(lookPos).eulerAngles;
        transform.rotation = Quaternion.Euler(rotation);
        transform.Rotate(0f,90,90f,Space.Self);   
        yield return new WaitForSeconds(0.5f);
        gameObject.tag = "die33";
        rb.AddForce(-transform.up * 1000);
        yield return new WaitForSeconds(0.5f);
        rb.AddForce(transform.up * 4000);
        flying.Play();
        yield return new WaitForSeconds(0.1f);
        gameObject.tag = "enemy";
        attack = false;
    }

    public void AttackControl(Transform target)
    {
        StartCoroutine(AttackTarget(target));
    }
    /// <summary>
    /// Used for the death launch. The push grows 200 per unit of distance, so a target 10 units
    /// away gets 2000, and die33 stays on for 3 seconds.
    /// </summary>
    IEnumerator AttackTarget(Transform target)
    {
        Debug.Log("launching");
        if(target == null)
            yield break;
        attack = true;
        done = false;
        var lookPos = target.position - transform.position;
        var rotation = Quaternion.LookRotation(lookPos).eulerAngles;
        transform.rotation = Quaternion.Euler(rotation);
        transform.Rotate(0f,90,90f,Space.Self);
        rb.AddForce(transform.up * (Vector3.Distance(target.position, transform.position) * 200));
        gameObject.tag = "die33";
        yield return new WaitForSeconds(3f);
        gameObject.tag = "enemy";
        attack = false;
    }

    /// <summary>
    /// Fires at most once until Attack or AttackTarget clears done. With no target, it aims at the
    /// projectile's own target.
    /// </summary>
    public void Spit()
    {
        if(!done)
        {
            Projectile currentpoison = Instantiate(attackcol, transform.position,Quaternion.identity);
            if(target != null)
            {
                currentpoison.ShootC(transform,target);
            }
            else
            {
                currentpoison.ShootC(transform,currentpoison.target);
            }
            done = true;
        }
    }
}
