/*
 * Drives a figure that keeps a pool of Sightling clones, guides a queue of them out through
 * slideStart, animates followers and arms, and sends dialogue through the Preloader. Each frame it
 * tops s up toward 30 clones and sets song 8 while any player is within 120 units. It moves
 * particulate objects along followme points and eases arms toward angles set by Arms. While
 * slideline has entries, the head entry is pushed out for about ten seconds, then removed, and the
 * rest circle lineStart.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class authority : MonoBehaviour
{
    public List<Sightling> slideline = new List<Sightling>();

    public float slidebuffer;
    public Transform lineStart;

    public Transform slideStart;

    public List<Sightling> s = new List<Sightling>();
    public PreLoader p;

    public float a;

    public float b;

    public float c;

    public string[] subjects = { " " };
    public string[] verbs = { " " };
    public string[] finishers = { " " };


    public Vector3 dir;

    public int viber;

    void Start()
    {
        p = GameObject.Find("Preloader").GetComponent<PreLoader>();
        slideline = new List<Sightling>();
        // Spreads the starting roll of the particles; e.g. index 2 gets 70 degrees about z.
        for (int i = 0; i < particulate.Length; i++) {
        particulate[i].eulerAngles += (35*i)*Vector3.forward;
        }
    }

    public Transform[] followme;

    public Transform[] particulate;

    // Update is called once per frame
    void Update()
    {
        // Cloning s[0] means the list needs at least one entry set before play.
        if (s.Count < 30) {
            s.Add(Instantiate(s[0], s[0].transform.position, Quaternion.identity));
        }
        
        if (p.players.Any(play => Vector3.Distance(play.transform.position, transform.position) < 120)) {
            p.music.songint = 8;
        }

        for (int i = 0; i < particulate.Length; i++) {
             // viber is shared, so when any particle comes within 2 units of its target, every
             // particle's target index moves on by one.
             if (Vector3.Distance(particulate[i].position, followme[(viber+i)%followme.Length].position) > 2) {
             particulate[i].position = Vector3.Lerp(particulate[i].position, followme[(viber+i)%followme.Length].position, Time.deltaTime);
             } else {
                 viber = (viber+1)%followme.Length;
             }
             particulate[i].eulerAngles += Vector3.forward*70*Time.deltaTime;
        }

        for (int i = 0; i < arms.Length; i++) {
            arms[i].rotation = Quaternion.Lerp(arms[i].rotation, Quaternion.Euler(armrots[i]), Time.deltaTime);
        }

        if (slideline.Count > 0) {
            p.GenerateText(transform, "talk to authority", subjects, verbs, finishers);
            if (slidebuffer > 0) {
                // slidebuffer starts at 100 and falls by 10 per second, so the head is also pulled
                // toward slideStart only for the first 1.3 seconds, while the push lasts 10
                // seconds.
                if (slidebuffer >= 87) {
                slideline[0].transform.position = Vector3.Lerp(slideline[0].transform.position, slideStart.transform.position, Time.deltaTime*5);
                }
                slideline[0].rb.freezeRotation = false;
                slideline[0].rb.AddForce(slideStart.forward*1000*Time.deltaTime);
                slidebuffer -= 10*Time.deltaTime;
            } else {
                // Once the buffer runs out, every clone's ignore list is emptied, the head is
                // refrozen and dropped, and the buffer resets for the next entry.
                for (int g = 0; g < s.Count; g++) {
                    s[g].ignore = new List<Transform>();
                }
                slideline[0].rb.freezeRotation = true;
                slideline.RemoveAt(0);
                slidebuffer = 100;
            }
            for (int i = 0; i < slideline.Count;i++) {
                if (i != 0)
                {
                    // Each entry after the head gets its own phase i on a loop around lineStart,
                    // sized by a and c and scaled by b; this local dir hides the field.
                    Vector3 dir = new Vector3(Mathf.Cos(i + Time.time)*a,Mathf.Sin(i + Time.time)*c,-(Mathf.Cos(i + Time.time)*a))*b;
                    if (slideline[i]) {
                    slideline[i].transform.position = Vector3.Lerp(slideline[i].transform.position, lineStart.position + dir, Time.deltaTime*5);
                    }
                }
            } 

            bool sent = p.SendText(transform, "talk to authority",new string[] {shpiel[curtext]}, null, false,30);
            // The line moves on only when SendText reports it sent, and wraps at the end of
            // shpiel.
            curtext = (curtext+(sent==true ? 1:0))%shpiel.Length;
            
            // A running challenge ends as won once 30 entries are queued.
            if (slideline.Count == 30 && p.players[0].d.challenge) {
                p.players[0].d.EndChallenge(true, p.players[0].d.challengerewards);
            }
        }

        
    }

    public string[] shpiel;
    public int curtext;

    public Transform[] arms;
    public Vector3[] armrots;
    public void Arms(Transform t) {
        for (int i = 0; i < armrots.Length; i++) {
        // armrots sets the count, so arms must be at least as long; each arm faces t.
        armrots[i] = Quaternion.LookRotation((t.position-arms[i].position).normalized).eulerAngles;
        }
    }
}
