/*
 * Runs a rolling follower tied to an authority a, whose behaviour each frame depends on rage.
 * Below 50 it joins a.slideline and loses gravity; between 50 and 100 it visits nearby targets one
 * at a time and adjusts rage by what they chose; at 100 or more it returns to a and calls a.Arms.
 * Collisions raise rage by the damage p.TakeDamage reports, and a matching phrase sent through
 * p.SendText lowers it by 60. Update also handles ground checks, obstacle hops, part swing and
 * extra gravity, and destroys the object once a is gone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class Sightling : Being
{
    public float rage;
    public int equipid; // What gun they equip.

    public ParticleSystem particle; // Every few seconds a particle system pops up displaying whether or not the event was or was not successful
    public Transform slide;
    public authority a; // The authority
    public Transform target; // Dynamic Target
    public Vector3 velocity; // Better velocity reference
    public Rigidbody rb;
    public AudioSource hitsound;
    
    public Transform groundCheck;
    public Vector3 refvel;
    public float groundDist;
    public float groundRadius;

    public Transform[] animparts;
    /// <summary>
    /// Rest local angles of animparts, taken in Start; the swing in Update is added to these.
    /// </summary>
    public Vector3[] ogrot;
    public float rotoffset;
    public float jumpheight;
    public float points;
     void Start()
    {
        p = GameObject.Find("Preloader").GetComponent<PreLoader>();
        ogrot = new Vector3[animparts.Length];
        for (int i = 0; i < animparts.Length; i++)
        {
            ogrot[i] = animparts[i].localEulerAngles;
        }

        var br = transform.GetChild(0).GetChild(4).GetComponent<Renderer>();
        br.material = Object.Instantiate(br.material);
        // The integer Random.Range gives 0 to 9, so the blend weight runs from 0 to 9/7;
        // Vector4.Lerp clamps it, so 7, 8 and 9 all give plain gray.
        Vector4 brow = br.material.GetColor("_MainColor");
        br.material.SetColor("_MainColor",
            Vector4.Lerp(
                brow,
                Color.gray,UnityEngine.Random.Range(0,10)/ 7f));
        p.AddInterest(transform);
    }

    public void OnCollisionEnter(Collision col)
    {
        // Rage rises by the damage TakeDamage returns, using defense 10 and poise 1000.
        rage += p.TakeDamage(col.gameObject, rb, 10f, 1000f, "hit sightling",hitsound);
    }

    void Update()
    {
        if (!a)
        {
            Object.Destroy(gameObject);
            return;
        }
        isGrounded = Physics.CheckSphere(transform.position - Vector3.up * groundDist, groundRadius, p.groundMask);
        // A second sphere, slightly higher and one unit ahead along velocity, finds ground in the
        // path; if the body is also grounded, it gets an upward push scaled by gforce, which is 0
        // below rage 50.
        if (Physics.CheckSphere(transform.position - Vector3.up * groundDist / 1.1f + velocity.normalized, groundRadius, p.groundMask))
        {
           if (isGrounded)
           {
               rb.AddForce(gforce * jumpheight * transform.up * Time.deltaTime);
           }
        }
        // choice is always 0 when rage is 25 or less; above that, 1 grows likelier, about half the
        // time at rage 50 and three quarters at rage 100.
        choice = UnityEngine.Random.Range(0, rage) <= 25 ? 0 : 1;

        // Ball-chase
        if (health > 0)
        {

            if (Vector3.Distance(transform.position, a.transform.position) > 100) // Reset
            {
                transform.position = a.transform.position + Vector3.forward * 3;
            }
            if (p.SendText(this.transform, "talk to sightling", new string[] {"i"}, new string[] {"feel"}, new string[] {"smarter","stronger","better","sweeter","weightless","big"}, null))
            {
                rage -= 60f;
                particle.GetComponent<ParticleSystemRenderer>().material = p.matcat[4];
                particle.Play();
            }

            // The bands are strict: at exactly 50 none of the three movement cases runs, though
            // the gravity and rigidbody settings take the 50-or-more branch.
            if (rage < 100f && rage > 50f) // REGULAR
            {
                // Ball attaches itself to nearest target and follows them.
                if (!a.slideline.Contains(this))
                {
                    // A target counts only if it is not this object and not already in slideline;
                    // otherwise the else branch puts it into ignore and searches again.
                    if (target && !this.a.slideline.Contains(target.GetComponent<Sightling>()) && target != transform)
                    {
                        // do stuff with it. Slide towards it.
                        if (Vector3.Distance(new Vector3(target.position.x, transform.position.y, target.position.z), transform.position) > 5f)
                        {
                            // Slides only while farther than 5 units horizontally, with height
                            // ignored, and only while rotation is frozen; the body tilts toward
                            // the down direction and yaws to face the target plus rotoffset.
                            Vector3 worldAim = Quaternion.LookRotation((target.position - transform.position).normalized).eulerAngles;
                            Vector3 downdir = getDownDirection();
                            if (rb.freezeRotation)
                            {
                                transform.up = Vector3.SmoothDamp(transform.up, downdir, ref refvel, 0.1f);
                                transform.eulerAngles = new Vector3(transform.eulerAngles.x,
                                    worldAim.y + rotoffset,
                                    transform.eulerAngles.z);
                                velocity = (target.position - transform.position).normalized;
                                rb.AddForce(100 * speed * Time.deltaTime * velocity);
                            }
                        }
                        else
                        {
                            
                            if (target)
                            {
                                if (target.GetComponent<Being>())
                                {
                                    int targChoice = target.GetComponent<Being>().choice;
                                    // Gun 0 loses 25 rage against a target with choice 0, and any
                                    // other gun loses 5; choice 1 adds 30 either way. E.g. rage 70
                                    // with gun 0 meeting choice 1 becomes 100, and the return-to-a
                                    // case runs later in the same frame.
                                    if (equipid == 0)
                                    {
                                        if (targChoice == 0) // Rifle
                                        {
                                            rage -= 25;
                                        }
                                        if (targChoice == 1)
                                        {
                                            rage += 30;
                                        }
                                    }
                                    else
                                    {
                                        if (targChoice == 0) // Rifle
                                        {
                                            rage -= 5;
                                        }
                                        if (targChoice == 1)
                                        {
                                            rage += 30;
                                        }
                                    }
                                    choice = targChoice;

                                    particle.GetComponent<ParticleSystemRenderer>().material =
                                        targChoice == 0 ? p.matcat[4] : p.matcat[3];
                                    particle.Play();
                                }

                                // Each visited target is ignored afterwards, so the next search
                                // picks the next closest.
                                ignore.Add(target);
                                target = null;
                            }
                        }
                    }
                    else
                    {
                        // Keeps searching for the nearest target not yet ignored; a refused
                        // target joins ignore first.
                        if (target) ignore.Add(target);
                        target = p.findClosest(transform, new Transform[] { }, ignore); // continue to find closest
                    }
                }
            }
            if (rage >= 100f)
            {
                // Heads back to a until within 5 units horizontally; there it calls a.Arms with
                // itself and drops rage by 25, e.g. from 110 to 85, back into the regular band.
                Transform targetman = a.transform;
                if (Vector3.Distance(new Vector3(targetman.position.x,transform.position.y,targetman.position.z),transform.position)  > 5f)
                {
                    // do stuff with it. Slide towards it.
                    if (targetman)
                    {
                        Vector3 worldAim = Quaternion.LookRotation((targetman.position - transform.position).normalized).eulerAngles;
                        Vector3 downdir = getDownDirection();
                        if (rb.freezeRotation)
                        {
                            transform.up = Vector3.SmoothDamp(transform.up, downdir, ref refvel, 0.1f);
                            transform.eulerAngles = new Vector3(transform.eulerAngles.x,
                                worldAim.y + rotoffset,
                                transform.eulerAngles.z);
                            velocity = (targetman.position - transform.position).normalized;
                            rb.AddForce(100 * speed * Time.deltaTime * velocity);
                        }
                    }
                }
                else
                {
                    particle.GetComponent<ParticleSystemRenderer>().material = p.matcat[4];
                    particle.Play();
                    // Send me towards my master
                    a.Arms(transform);
                    rage -= 25;
                }
            }
            // Below 50 the follower sits in a.slideline with gravity off; at 50 or more it leaves
            // the line and gets gforce 1000 and a non-kinematic, rotation-locked body again.
            if (rage < 50f)
            {
                if (!a.slideline.Contains(this))
                {
                    a.slideline.Add(this);
                }

                gforce = 0;
            }
            else
            {
                gforce = 1000;
                rb.isKinematic = false;
                rb.freezeRotation = true;
                if (a.slideline.Contains(this))
                {
                    a.slideline.Remove(this);
                }
            }
        }

        // The swing about local y is at most 9 degrees (90 × sine / 10) and speeds up with speed;
        // at rest the sine is 0, so the parts hold their ogrot angles.
        for (int i = 0; i < animparts.Length; i++)
        {
            // Every other part swings out of phase with its neighbours.
            if ((i + 1) % 2 == 0)
            {
                animparts[i].localEulerAngles = ogrot[i] + 90 * Mathf.Sin(Time.time * rb.velocity.magnitude) * Vector3.up / 10;
            }
            else
            {
                animparts[i].localEulerAngles = ogrot[i] + 90 * Mathf.Sin((Time.time - 45) * rb.velocity.magnitude) * Vector3.up / 10;
            }
        }
        
        // Gravity is added only in the air, along the body's own down axis, and is 0 while gforce
        // is 0.
        if (!isGrounded)
        {
            rb.AddForce(gforce * -transform.up * Time.deltaTime);
        }
        
    }
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position - Vector3.up * groundDist, groundRadius);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position - Vector3.up * groundDist / 1.1f + velocity.normalized, groundRadius);
    }
}
