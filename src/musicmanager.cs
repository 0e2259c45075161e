/*
 * Crossfades music: every track starts at once, one song index is chosen, by player 0's x position
 * unless overRide is set, its song or fightsong track rises one volume unit per second according
 * to player 0's statechase, and every other song fades out.
 */
using UnityEngine;


public class MusicManager : MonoBehaviour
{
    public Song[] songs;

    public PlayerController playerscript;
    public bool statechase;
    public float speed;
    public float mastervol;
    public int songint;
    public PreLoader p;
    public forever hall;
    public bool overRide;
    // Start is called before the first frame update
    void Start()
    {
        // Every track starts playing here and inactive ones are muted, so later changes only move
        // volumes.
        foreach(Song song in songs)
        {
            song.song.Play();
            if (song.fightsong != null)
            {song.fightsong.Play();}
            if (!song.active)
            {
                song.song.volume = 0;
                if (song.fightsong != null)
                {song.fightsong.volume = 0;}
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        statechase = p.players[0].statechase;

        // Unless overRide is set, as the boss does, songint is 0 left of songs[0].maxlocation and
        // 1 from it onward.
        if(!overRide){
        if(p.players[0].transform.position.x <songs[0].maxlocation )
        {
            songint = 0;
        }
        else{
            
            songint = 1;
        }
        }

            if(statechase){
                if(songs[songint].song.volume <1){
                    songs[songint].song.volume += Time.deltaTime;
                }
                // A song with no fight track, which Start allows, fades its calm track alone.
                if(songs[songint].fightsong != null && songs[songint].fightsong.volume >0f){
                songs[songint].fightsong.volume -= Time.deltaTime;
                }
            }
            else{
                if(songs[songint].fightsong != null && songs[songint].fightsong.volume <1){
                    songs[songint].fightsong.volume += Time.deltaTime;
                }
                if(songs[songint].song.volume >0f){
                    songs[songint].song.volume -= Time.deltaTime;
                }
            }  

        // Any song not selected loses one volume unit per second on both tracks until both are
        // silent.
        for (int i = 0; i < songs.Length; i++)
        {
            if(i != songint)
            {
                if(songs[i].song.volume >0f || songs[i].fightsong != null && songs[i].fightsong.volume >0f)
                {
                songs[i].song.volume -= Time.deltaTime;
                if (songs[i].fightsong != null)
                {songs[i].fightsong.volume -= Time.deltaTime;}
                }
            }
        }
    }
    
}
