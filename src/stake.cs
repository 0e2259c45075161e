/*
 * Pins a stake-bound character to height y on Awake and applies collision damage through
 * p.TakeDamage as "hit stray". Each frame after p.events[2] turns true, it shows babyhead and
 * offers its lines through p.SendText. On every frame that call returns true, it starts a race
 * challenge on the first player.
 */
using UnityEngine;

public class stake : MonoBehaviour
{
    public float y;
    public PreLoader p;
    public Rigidbody rb;
    public AudioSource hitsound;
    public GameObject babyhead;
    void OnCollisionEnter(Collision col)
    {
        p.TakeDamage(col.gameObject, rb, 10f, 10f, "hit stray",hitsound);
    }
    void Awake()
    {
        transform.position = new Vector3(transform.position.x, y, transform.position.z);
    }
    // Update is called once per frame
    void Update()
    {
        if (p.events[2]) // Finally able to start event
        {
            babyhead.SetActive(true);
            // These arrays are rebuilt every frame and passed to SendText in order.
            var possibledialogues = new string[]
            {
                "My brother, my soul burns,",
                "You have come together",
                "Such a group of %s, punishable by law",
                "To see you together, would've given me joy before my violation"
            };
            var knowspartner = new string[]
            {
                "they punished me horribly,",
                "oh how i wished to die,"
            };
            var knowsplayer = new string[]
            {
                "hark!", 
                "the sun, moon, and stars have aligned",
                "go ahead and see, the monstrosity of our combination",
                "they locked us here, to protect our freedom, we lost our innocence" 
                
                
            };
            if (p.SendText(transform, "talk to stray", possibledialogues, knowspartner, knowsplayer, null))
            {
                // Runs on every frame SendText returns true, not just the first.
                p.players[0].d.SetChallenge("race", p.matcat[5], float.PositiveInfinity, 6, new string[]{"kill GUN", "slide for 40 seconds"}, new int[]{5, 1},p.maps[3], Color.blue,null,new int[]{4},4f);
            }
        }
    }
}
