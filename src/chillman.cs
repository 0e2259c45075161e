/*
 * Drives a talking non-player character whose lines and challenge depend on the Preloader's event
 * flags. Collisions take damage through p.TakeDamage; after the invite lines have set hitme, a
 * hard enough player hit starts a wave challenge on the first player. Update makes it hop now and
 * then, picks lines by event state while the glasses are shown, and on death leaves a catalogue
 * creature behind and leaves the party.
 */
using System.Collections.Generic;
using UnityEngine;

public class chillman : MonoBehaviour
{
    public float health;
    public float prevdamage;
    public GameObject blood;
    public float defense;
    public float hittime;
    public Rigidbody rb;
    public PreLoader p;

    public GameObject glasses;
    public Transform[] ignore;

    public Transform player;

    public AudioSource hitsound;

    public bool brotherstake = true;

    public bool hitme = false;

    void Awake() {
        glasses.SetActive(true);
    }

    void OnCollisionEnter(Collision col)
    {
        float af = p.TakeDamage(col.gameObject, rb, defense, defense, "hit hutperson", hitsound);
        health -= af;
        // hitme is cleared after starting the challenge, so one invite starts it just once; af
        // must exceed 1, so light bumps do not count.
        if (hitme && col.gameObject.tag == "player" && af > 1 && p.events[1] == false) {
            p.players[0].d.SetChallenge("wave", p.matcat[0], 180, 4, new string[] {"reach combo 5","reflect lost child into GUN"}, new int[] {1, 1}, p.maps[0], Color.green/1.7f, new List<List<Being>> {new List<Being> {p.catalogue[2],p.catalogue[1],p.catalogue[2]}, new List<Being> {p.catalogue[1]}, new List<Being> {p.catalogue[0],p.catalogue[0]}}, new int[] {1}, 2f);
            hitme = false;
        }
    }

    void Update()
    {
        // Roughly one frame in 400 gives an upward push of 500 with a sideways jitter of -20 to
        // 19.
        rb.AddForce(Random.Range(0,400) == 1? new Vector3(Random.Range(-20,20),500,Random.Range(-20,20)): new Vector3());
        if (glasses.activeSelf) { 
         // Before event 1 it invites a hit; after that, its lines change once event 2 is set.
         if (p.events[1] == false) {
         if (!hitme) { 
        p.SendText(transform, "talk to hutperson", new string[] {"me","I","%, who is me","I"}, new string[] {"is"}, new string[] {"%"}, new string[] {"shadesy","sockfellow","chillman","competetive leech watcher","lchild","hidden lizard","befriender of rebels","cross-species befriender"}, true);
         }
         p.SendText(transform, "talk to hutperson", new string[] {"hit"}, new string[] {"me"}, new string[] {"good to begin the challenge"});
         p.SendText(transform, "talk to hutperson", new string[] {"hit"}, new string[] {"me"}, new string[] {"so good"});
         hitme = true;
         } else if (p.events[2] == false) { 
          p.SendText(transform, "talk to hutperson", new string[] {"There's still so much I want to say","I trust you","Those damned freaks with the guns","can you see inside their cold minds", "I'd say they're just robots", "can you see more?"}, null, false, 5);
         } else { 
         p.SendText(transform, "talk to hutperson", new string[] {"you can do more for me","they separated us","ripped us apart", "you think anything \n would ever mend that wound?"}, null, false, 5);
         }
        } else {
        p.GenerateText(transform, "talk to hutperson");
        }
        if (health <= 0)
        {
            // Leaves the first catalogue creature where it died, then leaves the party before
            // being destroyed.
            Instantiate(p.catalogue[0], transform.position, Quaternion.identity);
            p.RemoveFromParty(transform,true);
            Destroy(this.gameObject);
        }
    }
}
