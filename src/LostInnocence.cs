/*
 * Drives a boss whose arm attack is a state machine keyed on attackBuffer: a player in range
 * starts a wind-up, then a lunge of the claw (arm[0]) at the closest target, then a reel-in grab,
 * a spin swipe with arm[1] or spawned child lizards, and finally a retract with a random cooldown.
 * Update runs only while activated. It handles hit cooldown, music, fog, child bookkeeping,
 * animation and movement, and calls Attack once per frame. Once health reaches zero it switches to
 * a death sequence that plays a video and resets the world. Much state is shared through the
 * PreLoader p.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using System.Linq;
using UnityEngine.InputSystem;
using UnityEngine.Video;


public class LostInnocence : Boss
{
    public float speed;
    public float confidence;
    public int phase;
    public Transform target;
    public Rigidbody rb;
    public Transform[] arm;
    public Material mat;
    /// <summary>
    /// Resting world euler angles of the first four legs; Awake fills exactly four entries, so legs
    /// needs at least four elements.
    /// </summary>
    public Vector3[] oglegeuler = new Vector3[4];
    public Vector3[] ogbodyeuler = new Vector3[4];
    public Collider[] col = new Collider[4];
    public bool hasGrabbed;
    public GameObject Lizard;
    public PreLoader p;
     public Dmanager d;
    /// <summary>
    /// Attack timer and phase marker: above zero a player in range starts a lunge, below -500 is
    /// the wind-up, and the fixed values 666 and -666 mark reaching the target and the start of the
    /// spin swipe.
    /// </summary>
    public float attackBuffer;
    public float range;
    public Vector3 vel;
    public bool isGrounded;
    /// <summary>
    /// Resting local arm positions; Awake fills it to its own length without resizing it, so its
    /// length must be set beforehand and not exceed arm.Length.
    /// </summary>
    public Vector3[] ogarmPos;
    public Transform[] legs;
    public Vector3 desiredRotation; //test
    public Transform[] body;
    /// <summary>
    /// Rises by 150 per second; a collision deals damage only at 100 or more, about two thirds of a
    /// second after the last hit over 2 damage.
    /// </summary>
    public float hittime;
    public float defense;
    public AudioSource hitsound;

    public AudioSource walksound;
    public Vector3 lungePos;
    public Vector3 armdir;
    public bool iscollided;
    public Transform playertarget;    // test variable for checking if target is player
    public List<LChildController> children; // amount of children that are active
    /// <summary>
    /// Transforms skipped by findClosest: the boss and every spawned child; each child is given
    /// this same list object.
    /// </summary>
    public List<Transform> ignore; 
    /// <summary>
    /// Set in Update to true only while fewer than 20 children are listed; Attack spawns lizards
    /// only while it is true.
    /// </summary>
    public bool allchildrendead;
    public Material hell;
    public lightbullet[] lightbullets;
    public Vector3 armpos;
    public Vector3 ogpos; //for checking initial x position
    /// <summary>
    /// Damage multiplier on the claw; Attack raises it during lunges and swipes and zeroes it when
    /// a lunge starts.
    /// </summary>
    public DMultiplier clawdamage;

    private void Awake()
    {
        ogpos = transform.position;
        clawdamage = arm[0].GetComponent<DMultiplier>();
        for (int i = 0; i < oglegeuler.Length;i++)
        {
            oglegeuler[i] = legs[i].eulerAngles;
        }
        // Unlike the leg array, this one is resized to match body, so any body length works.
        this.ogbodyeuler = new Vector3[this.body.Length];
        for (int i = 0; i < this.ogbodyeuler.Length; i++)
        {
            ogbodyeuler[i] = body[i].localEulerAngles;
        }
        for (int i = 0; i < this.ogarmPos.Length; i++)
        {
            ogarmPos[i] = arm[i].localPosition;
        }
        maxHealth = health;
        p.AddInterest(transform);
        ignore = new List<Transform>();
        ignore.Add(transform);
    }

    private void OnCollisionEnter(Collision col)
    {
        // Collisions with its own claw never damage the boss.
        if (col.gameObject == arm[0].gameObject)
        {
            return;
        }
        if (hittime >= 100 && health >= 1)
        {
            // The two TakeDamage results are multiplied, divided by five and clamped to
            // 0..5000.31; results of 10 and 10 give 20 damage.
            float damage = Mathf.Clamp(p.TakeDamage(col.gameObject, rb, defense, 1100f, "hit boss", hitsound, false) * p.TakeDamage(col.gameObject, rb, defense, 1100f, "hit boss", hitsound, false)/5f, 0, 5000.31f);
            health -= damage;
            // Only hits over 2 restart the cooldown, so weak hits do not block stronger ones.
            if (damage > 2)
            {
                hittime = 0;
            }
        }
    }

    private void Update()
    {
        if (isactivated)
        {
            if(health > 0)
            {
                if(transform.position.y < -300)
                {
                    // Falling below y -300 returns the boss to the hall's boss spawn.
                    transform.position = p.hall.bossspawn;
                }

                p.music.overRide = true;
                p.music.songint = 2;
                // Fog is 0 at 250 units from player 0 and negative when closer.
                hell.SetFloat("fogIntensity", (p.players[0].transform.position - transform.position).magnitude - 250);
                if (!target)
                {
                    // Without a target the buffer is held above zero, so the next player in range
                    // starts a lunge.
                    attackBuffer = 105;
                    
                }
                if (children.Count <= 20)
                {
                    allchildrendead = true;

                }
                // At exactly 20 both checks pass and this one wins, so the flag is true only for
                // 19 or fewer children.
                if (children.Count >= 20)
                {
                    allchildrendead = false;
                }
                for (int i = 0; i < children.Count; i++)
                {
                    if (children[i])
                    {
                        if (children[i].ignore != ignore)
                        {
                            children[i].ignore = ignore;
                        }
                    }
                    
                }

            hittime += Time.deltaTime * 150f;

            // confidence swings between -15 and 15 every two seconds, so range spans -375..375 and
            // speed 20..207.5; at t = 0.5 s range is 375 and speed 207.5. While range is negative
            // no lunge can start.
            confidence = 15 * Mathf.Sin(Time.time * Mathf.PI);
            range = confidence * 25f;
            speed = 20 + Mathf.Abs(range/2);
            // 12 units per second plays the walk sound at normal pitch.
            walksound.pitch = rb.velocity.magnitude / 12f;

            
                isGrounded = Physics.CheckSphere(transform.position + Vector3.down, 0.5f, p.groundMask); //simplification of when player "touches" the floor

                Attack();

                for (int i = 0; i < children.Count; i++)
                {
                    if (children[i].health <= 0)
                    {
                        children.Remove(children[i]);
                    }
                }


            // Body segments sway only while the buffer is not negative; segment i swings (i+1)*5
            // degrees, so outer segments swing more.
            if (attackBuffer >= 0)
            {
                for (int i = 0; i < body.Length; i++)
                {
                    body[i].localEulerAngles = Vector3.right * Mathf.Sin(Time.time*5)* (i+1)*5+ogbodyeuler[i];


                }

            }

            //idle animation loop

            //legs
            for (int i = 0; i < legs.Length; i++)
            {
                // Each leg swings 15 degrees on every axis around its rest angles, phase-shifted
                // by index; frequency is five times body speed capped at 10, so a still boss holds
                // its rest pose.
                legs[i].transform.eulerAngles =  new Vector3(
                Mathf.Sin((Time.time - i) * (
                Mathf.Clamp(rb.velocity.magnitude * 5f, 0, 10)
                )) * 15,
                Mathf.Sin((Time.time - i - 1) * (
                Mathf.Clamp(rb.velocity.magnitude * 5f, 0, 10)
                )) * 15,
                Mathf.Sin((Time.time - i - 2) * (
                Mathf.Clamp(rb.velocity.magnitude * 5f, 0, 10)
                )) * 15 
                ) + oglegeuler[i];

            }
            

             
                // Blends from blue toward red plus half green as speed rises, reaching it at 60
                // units per second.
                mat.SetColor("_MainColor", Vector4.Lerp(Color.blue, Color.red + Color.green / 2, rb.velocity.magnitude / 60));

                // vel is set by Attack, applied as force and eased to zero over about a second
                // through the shared slot p.vel[25].
                rb.AddForce((vel * Time.deltaTime * 100));
                if(vel != Vector3.zero)
                {
                    vel = Vector3.SmoothDamp(vel, Vector3.zero, ref p.vel[25], 1f);
                }
                
            


            }
            else{
                p.music.overRide = true;
                p.music.songint = 3;
                attackBuffer = 100;
                // -10000 is a sentinel, so this setup runs only on the first dead frame.
                if(health != -10000)
                {
                    Time.timeScale = 0.5f;
                    for(int i = 0; i < p.players.Length; i++)
                    {
                    p.players[i].visplane.material.SetFloat("grayScale", 2.5f);
                    p.players[i].visplane.material.SetTexture("_SideTex", p.fmvtexs[0]);
                    }
                DeathFmv(p.fmvplayers[0], p.fmvtexs[0]);
                    health = -10000;
                     p.hall.isboss = false;
                    p.events[4] = false;
                    p.music.overRide = true;
                    p.music.songint = 3;
                    p.music.songs[3].song.Play();
                    walksound.Stop();
                }
                // Within 0.1 s of the video's end, time and visuals are restored, players are
                // reset to world 1 and respawned, and the boss deactivates.
                if(p.fmvplayers[0].time >= p.fmvplayers[0].clip.length-0.1f)
                {
                    Time.timeScale = 1;
                    for(int i = 0; i < p.players.Length; i++)
                    {
                        p.music.overRide = false;
                        p.players[i].health = 0;
                        p.hall.world = 1;
                        p.hall.SetWorld();
                        p.players[i].visplane.material.SetFloat("grayScale", 0f);
                        p.players[i].visplane.material.SetTexture("_SideTex", null);

                    }
                    p.Respawn(0);
                    p.hall.hallcount = Mathf.Infinity;
                isactivated = false;
                    
                }

            }
        }
    }

    public void Attack()
    {
        // Any player nearer than range with a positive buffer starts a lunge: the buffer jumps to
        // -1000 and the closest non-ignored target is picked.
        if ((from player in p.players
            where Vector3.Distance(player.transform.position, transform.position) < range
            select player.id).Any() && attackBuffer > 0)
        {
            Debug.Log("goofing around");
            attackBuffer -= 100 * Time.deltaTime;
            attackBuffer = -1000;
            target = p.findClosest(transform, null, ignore);
            lungePos = Vector3.zero;
            armdir = Vector3.zero;
            clawdamage.dmultiplier = 0;
            iscollided = false;
            playertarget = null;
        }
        else if (target)
        {
            if(Vector3.Distance(target.position, transform.position) < 5)
            {
                // Positive, so a player still in range restarts a lunge next frame.
                attackBuffer = 666;
            }
            if (!iscollided)
            {
                // Wind-up: the claw backs away from the target at 10 units per second; the buffer
                // climbs 300 per second, leaving this phase after about 1.7 s.
                if (attackBuffer < -500)
                {
                    lungePos = target.position;
                    armdir = (arm[0].position - lungePos).normalized * 10;
                    arm[0].position += armdir * Time.deltaTime;
                    attackBuffer += Time.deltaTime * 300;
                //shoot the arm

                arm[0].eulerAngles = p.LookAt(target.position, arm[0].position, Vector3.zero);
                }
                else
                {
                // Lunge: the claw moves toward the last wind-up position at 10*speed/6 units per
                // second, 100 at speed 60.
                arm[0].transform.position -= (armdir ) * speed/6 * Time.deltaTime;

                arm[0].localEulerAngles = p.LookAt(target.position, lungePos, Vector3.zero) + (Vector3.right) + (Vector3.up * Vector3.Distance(transform.position,arm[0].position)/ 15);
                clawdamage.dmultiplier = (armdir.magnitude * speed) / 3 * Time.deltaTime;

                // The lunge ends 80 units from the body or within 5 of the target.
                if (Vector3.Distance(transform.position, arm[0].position) > 80
                        || Vector3.Distance(target.position, arm[0].position) < 5)
                    {
                        iscollided = true;
                        speed = 100;
                    }
                    else //maneuver children here
                {
                        for(int i = 0; i < children.Count; i++)
                        {
                            if (children[i])
                            {
                                children[i].transform.position += ((children[i].transform.position - transform.position).normalized* Time.deltaTime)*10;
                            }

                        }

                // The hit check, layer mask 15 and radius 0.5, starts only once the claw is over 5
                // from rest.
                if (Vector3.Distance(ogarmPos[0], arm[0].localPosition) > 5)
                {
                    iscollided = Physics.CheckSphere(arm[0].position, 0.5f, 15);
                }

                    }

                }

            }
            else
            {
                iscollided = true;
                if (Vector3.Distance(arm[0].position, transform.position) > 8)
                {
                    //launch child code here

                    if(allchildrendead && ((int)attackBuffer % 2!=0 && (int)attackBuffer % 3 != 0) && children.Count <= 20)
                    {
                        GameObject spawned= Instantiate(Lizard, arm[0].position, Quaternion.identity);
                        // The controller must sit two levels down the spawned prefab; the child
                        // joins ignore so targeting skips it.
                        LChildController child= spawned.transform.GetChild(0).GetChild(0).GetComponent<LChildController>();

                    //children.Count is amount of lizards made. each one is added to the list and will 
                    //be treated as an object with health.
                    children.Add(child);
                        ignore.Add(child.transform);
                        child.AttackControl(target);
                        arm[0].eulerAngles += ((Vector3.forward *100) +(Vector3.right * Mathf.Sin(Time.time*2)*5)) * Time.deltaTime;//rollback
                        attackBuffer += 100 * Time.deltaTime;
                    }

                    arm[0].eulerAngles += ((Vector3.forward *50) +(Vector3.right * Mathf.Sin(Time.time*2)*5)) * Time.deltaTime;
                    clawdamage.dmultiplier = 20;

                    // Overwrites the spin above, aiming the claw at the target from lungePos,
                    // tilted by its distance from the body.
                    arm[0].eulerAngles = p.LookAt(target.position, lungePos, Vector3.zero) + (Vector3.right)+ (Vector3.forward * Vector3.Distance(transform.position,arm[0].position)/ 15);
                    desiredRotation = p.LookAt(target.position, transform.position, Vector3.zero);

                    // Far targets are reeled in: the body is pushed toward lungePos, or a target
                    // the claw holds within 5 is pinned to it.
                    if (Vector3.Distance(transform.position, target.position) > 20)
                    {
                        //backup code when the lostin is lost, which basically cycles between swinging the arm attack, or going back in for another round.
                        attackBuffer += 100 * Time.deltaTime;
                        if (Vector3.Distance(target.position, arm[0].position) > 5)
                        {
                            vel -= (transform.position - lungePos).normalized * Vector3.Distance(transform.position, arm[0].position) * speed / 5 * Time.deltaTime;
                        }
                        else
                        {
                            // A target named with "aim" is a player's aim, so the owning player is
                            // found once, cached and pinned instead.
                            if (!target.gameObject.name.Contains("aim"))
                            {
                                if (Vector3.Distance(arm[0].position, target.position) <= 5)
                                {
                                    target.position = arm[0].position;
                                }
                            }
                            else
                            {
                                if(playertarget == null)
                                {
                                    playertarget = Array.Find<PlayerController>(p.players, delegate (PlayerController player) { return target == player.aim; }).transform;
                                }
                                if (Vector3.Distance(arm[0].position, playertarget.position) < 5)
                                {
                                    playertarget.position = arm[0].position;
                                }

                            }


                        }

                    arm[0].localPosition -= (arm[0].localPosition - ogarmPos[0]).normalized / 10 * Time.deltaTime;

                    }
                    else
                    {

                    Debug.Log("Buffer: "+attackBuffer);
                    // The -666 marker makes this run once: the claw snaps to the target, armpos
                    // stores its local position, and arm[1] turns to face the target, then 90
                    // degrees back.
                    if (attackBuffer != -666)
                    {
                        clawdamage.dmultiplier = 0;
                        arm[1].eulerAngles = p.LookAt(target.position, arm[1].position, Vector3.zero);
                        arm[0].position = target.position;
                        armpos = arm[0].localPosition;
                        arm[1].eulerAngles -= Vector3.up * 90;
                        attackBuffer = -666;
                    }

                    clawdamage.dmultiplier = 17;

                    arm[0].localPosition = armpos;
                    arm[0].localEulerAngles = Vector3.zero;
                    // The claw stays at armpos while arm[1] spins 800 degrees per second.
                    arm[1].eulerAngles += Vector3.up * 800 * Time.deltaTime;//rollback
                    }

                }
                else
                {
                    arm[0].localPosition = ogarmPos[0];
                    arm[1].eulerAngles = new Vector3(0, 0, 230);
                    Debug.Log("finished!");
                    // Integer Random.Range excludes the maximum, so the cooldown is 100 to 499.
                    attackBuffer = UnityEngine.Random.Range(100, 500);
                }
            }

        }
    }
}
