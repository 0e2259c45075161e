/*
 * Drives a physics-based enemy that chases, hops and throws at a target picked through the
 * PreLoader p, takes damage from collisions and from objects touching its arms, and dies through a
 * timed sequence. Update samples ground contact and velocity, feeds the Animator, and turns health
 * reaching zero into a single start of Death. FixedUpdate does all steering and forces, but only
 * while some p.priorities transform is within range. Chase and FootStep, started in Start, run
 * alongside, and rb.freezeRotation is the upright/flung switch that movement, throwing, footsteps
 * and Getup all read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.UIElements;
using ColorUtility = UnityEngine.ColorUtility;
using Debug = UnityEngine.Debug;
using Quaternion = UnityEngine.Quaternion;
using Random = UnityEngine.Random;

/// <summary>
/// Main controller for the Runner/CubeMan enemy.
/// </summary>
public class RunnerControler : Being
{
    public float bodyhealth = 50f;
    public float larmhealth = 25f;
    /// <summary>
    /// Read by Rarm, which spins its arm every frame while this is 1 or less.
    /// </summary>
    public float rarmhealth = 25f;
    public Transform target; // who's being chased? This is dynamic.
    public float howclose = 15f; // How close does the player have to be in order to track/chase them?
    public Rigidbody rb; // tasty rb
    public AudioSource hitsound; // sounds of agony
    public AudioSource deathsound; // It's never too late to stop
    private float dist; // distance between target and runner
    public float runspeed; // The speed of the runner
    public float jumpheight = 500; // self explanatory
    public float defense = 1f; // A diminisher to damage
    public Vector3 vel;  // velocity of runner
    public Animator anim; // runner animator
    public bool statechase; // Prevents runner from chasing constantly
    public float poise; // Alters amount a runner is knocked back on hit - 1 poise is equal to 1st degree - 1000 Poise is equal to third.
    public bool attack;
    public float groundDistance; // How close before we are considered on the ground
    public LayerMask groundMask; // What mask should we differentiate for the ground.
    public Transform groundCheck; // oh no it's a check
    public PlayerController playerscript; // scriptobj
    public GameObject lightbullet; // Prefab that is a lightbullet.
    public Thrower thrower; // shooter
    public float prevdamage;
    public bool hit; // Am I getting hit rn?
    public bool alive = true; // Liveliness
    public GameObject blood; // Prefab blood
    public GameObject seeya; // Prefab departure
    /// <summary>
    /// Damage cooldown: Update raises it by 100 per second while it is at most 100, and collision
    /// and arm damage need 100 or more, so a reset to 0 blocks both for about one second, e.g. 50
    /// frames at 50 fps.
    /// </summary>
    public float hittime;
    public AudioSource footstep; // footstep audio src
    public Transform[] arms;
    /// <summary>
    /// First member of this runner's party; once set, the runner is dragged toward it whenever it
    /// is more than 10 units away.
    /// </summary>
    public Transform player;
    public Quaternion rot;
    
    /// <summary>
    /// BeingAwake must run before Start, because Start reads p.
    /// </summary>
    public void Awake()
    {
        BeingAwake();
    }
    void Start()
    {
        blood = p.blood;
        seeya = p.seeya;
        StartCoroutine(Chase());
        StartCoroutine(FootStep());
    }
    void OnCollisionEnter(Collision col)
    {
        
        // Collisions during the cooldown are ignored entirely: TakeDamage is not called, so no
        // damage, hit sound or hit state follows.
        if (hittime >= 100)
        {
            if (health > 0f)
            {
                var damage = p.TakeDamage(col.gameObject, rb, defense, poise,"hit speedrunner",hitsound);
                health -= damage;
                // Only hits dealing more than 2 restart the cooldown, so light bumps of 2 or less
                // each still count on every collision.
                if (damage > 2f)
                {
                    hittime = 0; 
                }
                // hit stays true for 0.1 s until Hit clears it; while it is set, the Animator's
                // IsGrounded flag is held false.
                StartCoroutine(Hit());
                hit = true;
            }   
        }

        if (health <= 0)
        {
            // A killing blow from a player credits that player with a SMACK and a "kill" combo,
            // once: alive is cleared on the next Update.
            if (alive && p.players.Any(play => play.gameObject == col.gameObject))
            {
                var i = System.Array.FindIndex(p.players, play => play.gameObject == col.gameObject);
                StartCoroutine(p.SMACK(i)); 
                p.players[i].d.SetCombo("kill " + id);
            }
            // Recorded on every collision at zero health or below; Death later pushes the body
            // against this velocity.
            lastVelocity = p.FindVelocity(col.gameObject, rb);
            Debug.Log("killed!: " + lastVelocity); 
        }
    }

    IEnumerator Hit()
    {
        yield return new WaitForSeconds(0.1f);
        hit = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (hittime <= 100)
        {
            hittime += 100f * Time.deltaTime;
        }
        blood.transform.position = transform.position;
        isGrounded = Physics.CheckSphere(groundCheck.position, groundDistance, groundMask);
        if (alive)
        {
            anim.SetFloat("Speed", vel.magnitude * Time.deltaTime);
            anim.SetBool("Throw", attack);
            anim.SetBool("IsGrounded", isGrounded && !attack && !hit);
            anim.SetBool("Hit", hit);
        }
        else
        {
            anim.SetFloat("Speed",10f);
            anim.SetBool("Throw", false);
            anim.SetBool("IsGrounded", true);
            anim.SetBool("Hit", false);
        }
        if (target)
        {
            dist = Vector3.Distance(target.position, this.transform.position); 
        }
        vel = rb.velocity;
        // alive follows health each frame: it goes false at zero and back to true if health rises
        // above zero again.
        if (health <= 0f)
        {
            // Death starts once, on the frame alive is cleared.
            if (alive) StartCoroutine(Death());
            alive = false;
            rb.freezeRotation = false;
        }
        else
        {
            alive = true;
        }
    }

    IEnumerator Getup()
    {
        // Loops until rotation is frozen again; each pass waits 5 s and re-freezes only while the
        // runner is alive.
        while (!(rb.freezeRotation))
        {
            yield return new WaitForSeconds(5f);
            if (alive)
            {
                rb.freezeRotation = true; 
            }
        }
        
    }
    IEnumerator Chase()
    {
       while (health > 1f)
        {
            // With int arguments Random.Range excludes its maximum, so the pause is a whole 1 to 6
            // seconds.
            yield return new WaitForSeconds(Random.Range(1, 7));
            attack = true;
            yield return new WaitForSeconds(.3f);
            if (rb.freezeRotation)
            {
                if (target)
                {
                    thrower.Throw();
                }
            }
            attack = false;
        }
    }

    IEnumerator Death()
    {
        // Pushes against the velocity from the killing collision, then waits 1 s before the
        // departure effect and a further 0.3 s before unregistering from p and destroying the
        // object.
        rb.AddForce( -lastVelocity * 7);
        yield return new WaitForSeconds(1f);
        Instantiate(seeya, transform.position, Quaternion.identity);
        FindObjectOfType<AudioManager>().Play("runtodie");
        yield return new WaitForSeconds(0.3f);
       
        p.RemoveInterest(gameObject.transform);
        p.RemoveFromParty(transform);
        Destroy(gameObject);
    }

    IEnumerator FootStep()
    {
        // Steps only while upright on the ground; it is started only in Start, so it runs on
        // while the runner is flung or airborne.
        while (true)
        {
            if (rb.freezeRotation && isGrounded)
            footstep.Play();
            // The interval shrinks with speed: 0.2 s at rest, 0.1 s at speed 3, and zero or less
            // from speed 6 upward.
            yield return new WaitForSeconds(.2f - (vel.magnitude/30));
        }
    }
    void FixedUpdate()
    {
        downdirection = getDownDirection();

        //normal down direction
        if (rb.freezeRotation)
        {
            // FromToRotation gives the turn that carries the current up onto downdirection; rot is
            // applied after it, and the result is approached by Lerp at 5 times the step each
            // physics step.
            var targetRotation =
                Quaternion.FromToRotation(transform.up, downdirection);
            transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation * rot,
                Time.deltaTime * 5);
            if (!isGrounded)
            {
                rb.AddForce(gforce * Time.deltaTime * -transform.up);
            }
        }
        //downdirection when flung
        else
        {
            rb.AddForce(gforce * Time.deltaTime * -downdirection);
        }
        
        // All AI below runs only when some priority transform lies within range; otherwise only
        // alignment and gravity apply.
        if (!p.priorities.Any(pri => Vector3.Distance(pri.position, transform.position) < range))
        {
            // Unimportant
        }
        else
        {
            if (alive)
            {
                p.GenerateText(transform, "talk to speedrunner", null,null,null,null);
                // Retargets every physics step to the closest transform not in ignore, which holds
                // the party once the runner joins one.
                target = p.findClosest( transform, null, ignore);
                
                // Each arm touching p.damagelayers costs a flat 25 health plus TakeDamage on this
                // runner; because hittime is reset inside the loop, two arms touching in the same
                // step still cost 25 only once.
                for (int i = 0; i < arms.Length; i++)
                {
                    if (Physics.CheckSphere(arms[i].position, .1f, p.damagelayers))
                    {
                        if (hittime >= 100f)
                        {
                            health -= 25f;
                            p.TakeDamage(this.gameObject, rb, defense, poise, "hit speedrunner",hitsound);
                            hittime = 0f;
                        }
                        
                    }
                }

                if (p.parties.Any(party => party.Contains(transform)))
                {
                    // Zero runspeed cancels the x and z chase forces below, which scale with it,
                    // so a party member moves only by the drag toward player.
                    runspeed = 0f;
                    if (ignore.Count <= 0)
                    {
                        ignore =  p.parties.ToArray().FirstOrDefault(party => party.Contains(transform)).ToList();
                    }
                    if (!player)
                    {
                        // Set the Player
                        player = ignore[0];
                    }
                    else
                    {
                        if (Vector3.Distance(player.position, transform.position) > 10f)
                        {
                            // Moves the transform directly rather than by force, at 50 units per
                            // second; with a 0.02 s fixed step that is 1 unit per step.
                            transform.position -= (transform.position - player.position).normalized * 50f * Time.deltaTime;
                        }
                    }
                }
                // dist comes from the last Update; between howclose and howclose + 20 neither
                // branch runs, so statechase keeps its value, e.g. with howclose 15 it is cleared
                // only at 35 or more.
                if (dist <= howclose)
                {
                    if (rb.freezeRotation && target)
                    {
                        if (attack)
                        {
                            rot = Quaternion.Euler(p.LookAt(target.position, transform.position, Vector3.zero));
                        }
                        else
                        {
                            rot = transform.rotation;
                        }
                        if (attack || vel.magnitude == 0f)
                        {
                            if (isGrounded)
                            {
                                rb.AddForce(0, 30f, 0);
                            }
                        }

                        // Pushes along x toward the target's x; with runspeed 1000 and a 0.02 s
                        // step each push is 2, and equal x gives no push.
                        if (transform.position.x < target.position.x)
                        {
                            rb.AddForce(.1f * runspeed * Time.deltaTime, 0f, 0f);
                        }
                        
                        if (transform.position.x > target.position.x)
                        {
                            rb.AddForce(-.1f * runspeed * Time.deltaTime, 0f, 0f);
                        }

                        // An obstacle within 10 units to the left, or failing that to the right,
                        // makes the runner sidestep along z: toward +z when z is below -10,
                        // otherwise toward -z.
                        if (Physics.Raycast(transform.position, Vector3.left, out var hit, 10f))
                        {
                            if (transform.position.z < -10)
                            {
                                Debug.DrawRay(transform.position, Vector3.left * hit.distance, Color.yellow);
                                rb.AddForce(0f, 0f,  .1f * runspeed * Time.deltaTime);
                            }
                            else
                            {
                                Debug.DrawRay(transform.position, Vector3.left * hit.distance, Color.yellow);
                                rb.AddForce(0f, 0f,  -.1f * runspeed * Time.deltaTime);
                            }
                        }
                        else if (Physics.Raycast(transform.position, Vector3.right, out hit, 10f))
                        {
                            if (transform.position.z < -10)
                            {
                                Debug.DrawRay(transform.position, Vector3.left * hit.distance, Color.yellow);
                                rb.AddForce(0f, 0f,  .1f * runspeed * Time.deltaTime);
                            }
                            else
                            {
                                Debug.DrawRay(transform.position, Vector3.left * hit.distance, Color.yellow);
                                rb.AddForce(0f, 0f,  -.1f * runspeed * Time.deltaTime);
                            }
                        }
                    }

                    else
                    {
                        StartCoroutine(Getup());
                    }
                }
                else if (dist >= howclose + 20)
                {
                    statechase = false;
                }
            }
        }
        
    }
}
