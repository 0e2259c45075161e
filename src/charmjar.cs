/*
 * Breakable jar that loses health when hit hard enough and breaks into parts, sometimes dropping a
 * charm.
 */
using UnityEngine;

public class charmjar : MonoBehaviour
{
    public PlayerController playerscript;

    public float health = 20;

    public Rigidbody rb;
    public GameObject jarparts;

    public AudioSource hitsound;

    public GameObject charmspawner;
    public float hittime;

    void OnCollisionEnter(Collision col)
    {

        float jarspeed = rb.velocity.magnitude;
        float damage = (playerscript.velocity.magnitude)*(jarspeed);
        float af = damage + playerscript.dmultiplier;

        // e.g. player speed 5, jar speed 1, dmultiplier 2 gives damage 5 and af 7, so none of the
        // limits is met and it is no hit.
        if (playerscript.velocity.magnitude >= 13 || jarspeed >= 15 || af >= 10) {

        hittime = 0;
        health -= af;
        hitsound.Play();
        // Loudness follows damage; 15 damage gives volume 0.5.
        hitsound.volume = damage/30;

        }else {
        af = 0;
        }
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        hittime+=1;

        if (health <= 0) {
        // The integer range gives 0 or 1, so a charm spawns half the time.
        var ran = Random.Range(0, 2);
        Instantiate(jarparts, transform.position, Quaternion.identity);
        
        if (ran >= 1) {
        Instantiate(charmspawner, transform.position, Quaternion.identity);
        }
        Destroy(this.gameObject);
        }
    }
}
