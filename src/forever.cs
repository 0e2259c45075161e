using UnityEngine;

// this class is for challenge mode
// forever is spawning halls forever || until boss is spawned and defeated or until you run out of time
public class forever : MonoBehaviour
{
    public Transform[] players;

    public int world;
    public AudioClip[] worldsongs;
    public AudioClip[] worldfightsongs;
    public GameObject[] worldhalls;
    public GameObject[] worldbosshalls;
    public Boss[] worldbosses;
    public float[] worlddist;
    public float[] worldstartdist;
    public GameObject hall;
    public GameObject bosshall;
    public Boss boss;

    public Vector3 nxt;
    public float halls;
    public GameObject newhall;

    public bool isboss;

    public float hallcount;

    public Vector3 bossspawn;

    public PreLoader p;

    void Start()
    {
        
        SetWorld();
        nxt = transform.position;
        nxt = new Vector3(nxt.x + worldstartdist[world], nxt.y, nxt.z);
        // Without a boss the hall limit is infinite, so halls spawn forever.
        if(isboss == false)
        {
            hallcount = Mathf.Infinity;
        }   
        
    }

    public void SetWorld()
    {
        hall = worldhalls[world];
        bosshall = worldbosshalls[world];
        boss = worldbosses[world];

        p.music.songs[1].song.clip = worldsongs[world];
        p.music.songs[1].fightsong.clip = worldfightsongs[world];

    }

    // when the players spawn close to the next hall to be spawned, if the Hall Count hasn't reached its limit
    // spawn a new hall
    // if we are at a boss, the Hall Count will now be infinite and will spawn the boss instead
    void Update()
    {
        foreach(Transform player in players)
        {
            if(newhall)
            {
                // A new hall is made once any player comes within 50 units on x of the newest one.
                // newhall must be set before play or nothing ever spawns.
                if(player.position.x >= newhall.transform.position.x - 50 && halls <= hallcount)
                {
                    if(isboss == false)
                    {
                        newhall = Instantiate(hall, nxt, hall.transform.rotation);
                        newhall.GetComponent<Randomizer>().SpreadItems();
                        p.curgame.Add(newhall);
                        nxt = new Vector3(nxt.x + worlddist[world], nxt.y, nxt.z);
                        halls++;
                    }
                    else
                    {
                        // Capping hallcount at the current count stops any further spawn after the
                        // boss hall.
                        hallcount = halls;
                        newhall = Instantiate(bosshall, nxt, bosshall.transform.rotation);
                        p.curgame.Add(newhall);
                        // The boss is moved to the hall's origin and activated when its hall
                        // spawns.
                        boss.transform.position = newhall.transform.position;
                        bossspawn = newhall.transform.position;
                        boss.isactivated = true;
                        nxt = new Vector3(nxt.x + worlddist[world], nxt.y, nxt.z);
                        halls++;
                    }

                }
            }
        }
        
    }
}
