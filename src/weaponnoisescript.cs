/*
 * Plays a hit sound and spawns an effect when the weapon touches an enemy, or a layer-3 collider
 * while the player moves fast.
 */
using UnityEngine;

public class weaponnoisescript : MonoBehaviour
{
    public AudioSource hitsound;
    public PlayerController playerscript;
    public GameObject hitpoof;
    public Vector3 locpos;
    void OnTriggerEnter(Collider col)
    {
        // The forward raycast supplies the effect's position; if it hits nothing, a valid contact
        // gives no sound or effect.
        if (Physics.Raycast(transform.position, transform.forward, out RaycastHit hit))
        {
            locpos = hit.point;
            // For layer 3, a player speed of 5 counts as a hit, but 4.9 does not.
            if (col.gameObject.tag == "enemy" || (col.gameObject.layer == 3 && playerscript.rb.velocity.magnitude >= 5f))
            {
                hitsound.Play();
                Instantiate(hitpoof, locpos, Quaternion.identity);
            }
        }
    }
    void Awake()
    {
        
    }
}
