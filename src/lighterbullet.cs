using UnityEngine;

using System.Collections;

/// <summary>
/// Bullet that plays its sound, turns toward target after a short delay, pushes forward with a
/// random force and despawns when its timer runs out.
/// </summary>
public class lighterbullet : MonoBehaviour
{

    public float mindist = 50f;
    public float wait = 40f; //how long til the projectile despawns. Good to ensure high speed projectiles doesn't go on forever.
    public float howclose = 15f;
    public Transform weapon;
    public Rigidbody rb;
    public Transform target;   
    public bool statechase;
    public GameObject exp;
    public float expForce; // grabbing these variables in a seperate script allow me to access them quickly through the inspector and level design.
    public float radius; //same logic above for expForce and radius.


    // Start is called before the first frame update
    void Start()
    {

        GetComponent<AudioSource>().Play(); //play sound
        StartCoroutine(Shoot()); //launch bullet

    }

    // Update is called once per frame
    void Update()
    {
        if (wait >= 0)
        {
            // Counts down 100 units per second, so the default wait of 40 lasts about 0.4 seconds.
            wait -= Time.deltaTime * 100f;
        }
        else
        {
            Destroy(gameObject);
        }

    }
    void LookAt()
    {
        transform.LookAt(target);
    }

    private IEnumerator Shoot()
    {
        // Delays the aim and push by 0.01 seconds so the launch happens after Start has returned.
        yield return new WaitForSeconds(1/100f); //(seconds)
        LookAt();
        // Random.Range with ints excludes the upper bound, so the force is a whole number from 8
        // to 19.
        rb.AddRelativeForce(0, 0, Random.Range(8,20));
    }
    void knockback()
    {
        // Pushes every rigidbody within radius, including this bullet's own if its collider is in
        // range.
        Collider[] colliders = Physics.OverlapSphere(transform.position, radius);

        for (int i = 0; i < colliders.Length; i++)
        {
            Rigidbody rb = colliders[i].GetComponent<Rigidbody>();//reference the object's rigidbody component

            if (rb != null)
            {
                rb.AddExplosionForce(expForce, transform.position, radius);
            }
        }
    }
}
