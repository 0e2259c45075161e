/*
 * Moves a fired physics projectile: Awake plays the shoot sound and starts Shoot. Shoot can add
 * force along the camera's look direction and, for a non-clone with spread set, fans out copies of
 * this object before aiming itself at the shot target. Update counts decay down by one per frame
 * and destroys the object at zero, while LookAt either re-aims at the nearest enemy-tagged object
 * every frame or fires once more when selfstart is set. Hitting anything on layer 3 spawns exp, if
 * set, and destroys the projectile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public Rigidbody rb;
    public Transform target;
    public bool statechase;
    public GameObject exp;
    public Transform home;
    public GameObject[] enemys;
    public bool lookclosest;
    public float speed;
    public bool playerlook;
    /// <summary>
    /// Marks copies made by the spread so that their own Shoot does not spread again.
    /// </summary>
    private bool clone;
    public bool selfstart;
    public float decay;
    public float mindist = 50f;
    public float wait = 40f;
    public float howclose = 15f;
    public bool spread = true;
    public int count = 1;
    private void Awake()
    {
        FindObjectOfType<AudioManager>().Play("shoot");
        StartCoroutine(Shoot(transform, target));
    }

    void OnCollisionEnter(Collision col)
    {

        if (col.gameObject.layer == 3)
        {
            if (exp != null)
            {
                exp = Instantiate(exp, transform.position, transform.rotation);
            }            
            Destroy(gameObject);
        }
    }
    void Update()
    {
        // decay counts frames, not seconds.
        decay--;
        LookAt();
        if (decay <= 0)
        {
            Destroy(gameObject);
        }
    }

    private void LookAt()
    {
        if (lookclosest)
        {
            enemys = GameObject.FindGameObjectsWithTag("enemy");
            var closestdist = float.PositiveInfinity;
            foreach (GameObject go in enemys)
            {
                var dist = Vector3.Distance(transform.position, go.transform.position);
                if (dist < closestdist)
                {
                    closestdist = dist;
                    target = go.transform;
                }
            }
            // Turns toward the closest enemy, which becomes the target.
            transform.LookAt(target, Vector3.forward);
        }
        else if (selfstart)
        {
            // Fires once more at the current target; selfstart is cleared so it does not repeat.
            StartCoroutine(Shoot(transform, target));
            selfstart = false;
        }
    }

    public IEnumerator Shoot(Transform instantiator, Transform shottarget)
    {
        // The short wait lets the spawner set clone on a copy, right after Instantiate, before
        // that copy's Shoot reaches the clone check.
        yield return new WaitForSeconds(0.01f);
        if (playerlook)
        {
            var looker = GameObject.Find("Main Camera").GetComponent<wherewelooking>().fly;
            rb.AddRelativeForce(looker * speed);
        }
        if (spread)
        {
            if (!clone)
            {
                float loop = 1;
                bool toggle = true;
                // Integer division: count 4 gives 11, count 50 gives 0.
                float angle = 45 / count;
                for (int i = 0; i < count; i++)
                {
                    loop++;
                    // loop is already 2 on the first pass, so only count - 1 copies are made;
                    // count 3 makes 2 copies plus this one.
                    if (loop <= count)
                    {
                        GameObject go = Instantiate(this.gameObject, this.transform.position, Quaternion.identity);
                        go.GetComponent<Projectile>().clone = true;
                        if (toggle)
                        {
                            angle = angle + 15f;
                            toggle = false;
                        }
                        else
                        {
                            angle = angle - 15f;
                            toggle = true;

                        }
                        Vector3 newdir = Quaternion.LookRotation(shottarget.position - transform.position).eulerAngles;
                        go.transform.rotation = Quaternion.Euler(newdir);
                        // The turn is angle times count: with count 3, angle starts at 15, so the
                        // first copy turns 90 and the second 45.
                        go.transform.Rotate(0, angle * count, 0, Space.Self);
                        go.GetComponent<Rigidbody>().AddForce(go.transform.forward * speed);

                    }
                }

                Vector3 dir = Quaternion.LookRotation(shottarget.position - transform.position).eulerAngles;
                this.transform.rotation = Quaternion.Euler(dir);
                rb.AddForce(this.transform.forward * speed);
            }
        }
    }
    public void ShootC(Transform instantiator, Transform shottarget)
    {
        StartCoroutine(Shoot(instantiator, shottarget));
    }
}
