/*
 * Tracks one player's combo and the list of conditions they must meet, shows them on a console
 * text, and runs timed challenge maps. SetCombo is the entry point for player actions: it raises
 * the combo, counts down matching conditions and removes finished ones. Outside a challenge,
 * Update refills an empty condition list through ResetCombos and may restore health. SetChallenge
 * spawns a map and gives every player's Dmanager the same conditions; after that, player 0's
 * Dmanager alone runs the wave, race, boss and timer checks until EndChallenge tears the map down.
 * conditionlist and counts are parallel lists and must keep equal lengths.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using TMPro;

// this class is for when you have to complete all the challenges to receive health back
// this class is in charge of the player's conditions and challenge mode in particular
public class Dmanager : MonoBehaviour
{
    public float timer;
    public float combodiff;
    public bool combo;
    public float totalcombo;
    public ParticleSystemRenderer cps;
    public ParticleSystem particulates;
    public Material particlematerial;
    public Vector4 color;
    public GameObject last;
    public TMP_Text counter;
    public TMP_Text console;
    public Transform combogo;
    public Transform combotxt;
    public List<string> conditionlist = new List<string>();
    public List<int> counts = new List<int>();
    public string[] conditions;
    public bool givehealth;
    public string[] targets;
    public string consoled;
    public float random;
    public bool once;
    public string rstring;
    public float newamount;
    public PreLoader p;
    public float colortimer;
    public Color desiredColor;

    public AudioClip[] sounds;
    public AudioSource speaker;
    public PlayerController playerscript;

    public int vel;
    public bool challenge;
    public float challengetime;
    public float maxtime;
    public string challengetype;

    public List<Being> curwave;
    public List<List<Being>> wavelist;
    public int wavecount;
    public string wavesettings;
    public Vector3 spawnpoint;

    public Transform enemyspawnpoint;
    public Transform goal;

    public GameObject map;

    public Vector3[] prevpositions;

    public int[] challengerewards;

    public Material victorymat;
    private bool respawn = false;
    public float range;
    public Being boss;
    private void Awake()
    {
        // With more than one player, "player" becomes a possible target, so conditions can name
        // the other players.
        if(p.players.Length != 1)
        {
            var targetlist = targets.ToList();
            targetlist.Add("player");
            targets = targetlist.ToArray();
        }
    }

    private void Update()
    {
        // for challenge mode, if we are talking, we don't want to update anything
        if(!playerscript.istalking)
        {
            // While the player is talking, the console keeps whatever text was put there, because
            // consoled is only copied in otherwise.
            console.text = consoled;
        }

        // combo text
        combotxt.transform.localScale = combogo.localScale;
        counter.text = ((int)totalcombo).ToString();

        // update the particulates in the text
        counter.transform.localScale = Vector3.one / 3f * timer;
        
        // list the remaining conditions
        var conditiontext = "";
        // Reads conditionlist by its position in counts, which relies on both lists having the
        // same length.
        for(int i = 0; i < counts.Count; i++)
        {
            conditiontext += conditionlist[i] + ": " + counts[i] + System.Environment.NewLine;
        }
        
        // lower the timer over time
        if(timer > 0f)
        {
            // SetCombo sets timer to 5, so the combo survives 5 seconds without a new action. The
            // counter's scale follows timer / 3, shrinking from about 1.67 to 0.
            timer -= Time.deltaTime;
        }
        else
        {
            // Once the timer runs out, the combo total drops back to zero.
            totalcombo = 0f;
        }

        // lower the colortimer over time
        // if color timer is > 0, emissive color of everything is wahtever desired color is
        if(colortimer > 0f)
        {
            // At 100 per second, the colortimer of 100 set in SetCombo lasts about one second
            // before the console fades back to red.
            colortimer -= 100f * Time.deltaTime;
        }
        else
        {
            desiredColor = Color.red;
        }

        // set the console color
        if (console.color != desiredColor)
        {
            // SmoothDamp works on Vector3, so the alpha channel is dropped and then forced back to
            // 1. The smoothing velocity lives in p.vel at index 10 + vel, so each Dmanager needs
            // its own vel value.
            console.color = (Vector4)Vector3.SmoothDamp((Vector4)console.color, (Vector4)desiredColor, ref p.vel[10 + vel], 0.1f) + new Vector4(0, 0, 0, 1);
        }
        
        // set the emissive color
        counter.color = console.color + console.color * playerscript.velocity.sqrMagnitude;
        // The counter and particle glow grow brighter with the player's squared speed.
        particlematerial.SetColor("_EmissionColor", counter.color);
        
        // if we are not on a challenge, everything else down
        if(challenge == false)
        {
            // An empty list means the path is complete. Health is restored only if givehealth is
            // set, and then ResetCombos draws new conditions.
            if( conditionlist.Count <= 0)
            {
                if(givehealth)
                {
                    playerscript.health = 100; 
                }
                ResetCombos();
            }

            if(p.hall.isboss == false)
            {
                consoled = "The Path of Healing:\n" + conditiontext;
            }
            else
            {
                if(p.boss.health > 0)
                {
                    consoled = "Lost Innocence: " + p.boss.health + "/" + p.boss.maxHealth;
                }
                else
                {
                    consoled = "Lost Innocence: :(/" + p.boss.maxHealth;
            
                }
            }


            // Outside a challenge, nothing below runs.
            return;
        }

        // everything else is to do with challenge mode
        var challengetext = "";
        // A player airborne for longer than range is put back at player 0's challenge spawn point,
        // with velocity and airtime zeroed.
        if(playerscript.airtime > range)
        {
            playerscript.transform.position = p.players[0].d.spawnpoint;
            playerscript.velocity = Vector3.zero;
            playerscript.airtime = 0;
            
        }
        // Only player 0's Dmanager drives the challenge; the others keep challenge set and receive
        // console text from it.
        if(p.players[0].d == this)
        {
            // challengetype is matched with Contains, so one type string can enable several modes
            // at once.
            if(challengetype.Contains("wave"))
            {
                // wavecount counts down. With three waves it starts at 4, and repopulatewave
                // lowers it to 3, 2 and 1 as it spawns wavelist[2], [1] and [0], so the display
                // reads Wave 3, 2, 1.
                challengetext += "Wave " + wavecount;

                // respawn stays false until one second after repopulatewave spawns a wave, so the
                // next wave cannot be triggered during that delay.
                if(curwave.Count == 0 && respawn)
                {
                    // wavecount 1 means the last wave is gone and the challenge is won.
                    if(wavecount == 1)
                    {
                        EndChallenge(true, challengerewards);
                    }
                    else
                    StartCoroutine(repopulatewave(wavelist[wavecount - 2]));
                    respawn = false;
                }
                for(int i = 0; i < curwave.Count; i++)
                {
                    if(curwave[i])
                    {
                        if(!curwave[i].alttransform)
                        {
                            // An enemy more than range * 50 units from the enemy spawn point (200
                            // with the default range of 4) is moved back there. When alttransform
                            // is set, that transform is checked and moved instead.
                            if(Vector3.Distance(curwave[i].transform.position, enemyspawnpoint.position) > range * 50)
                            {
                                curwave[i].transform.position = enemyspawnpoint.position;
                            }
                        }
                        else
                        {
                            if(Vector3.Distance(curwave[i].alttransform.position, enemyspawnpoint.position) > range * 50)
                            {
                                curwave[i].alttransform.position = enemyspawnpoint.position;
                            }
                        }
                    }
                    // Destroyed enemies compare equal to null and are dropped, so curwave empties
                    // as the wave is killed.
                    if(curwave[i] == null)
                    {
                        curwave.Remove(curwave[i]);
                    }
                }
            }
            if(challengetype.Contains("boss") && boss.health <= 0)
            {
                EndChallenge(true, challengerewards);
            }

            if(challengetype.Contains("race"))
            {
                challengetext += "Race to the goal!";
                // The race is won when any player comes within 5 units of the goal.
                if(goal && p.players.Any((player) => Vector3.Distance(player.transform.position, goal.position) < 5))
                {
                    Debug.Log("im trying");
                    EndChallenge(true, challengerewards);
                }
            }
            
        
            // The time left falls at twice real time, so a timer of 60 lasts 30 seconds.
            challengetime -= Time.deltaTime * 2;
            // The challenge is lost when time runs out or when every player is at zero health or
            // below.
            if(challengetime < 0 || p.players.All(player => player.health <= 0))
            {
                EndChallenge(false, null);
            }
            for(int i = 0; i < p.players.Length; i++)
            {
                // Every player's Dmanager gets the same text.
                p.players[i].d.consoled = challengetext + "\nChallenges:\n" + conditiontext  + "Time Left: " + challengetime;
            }
        }
    }

    public IEnumerator repopulatewave(List<Being> wave)
    {
        // Clears any old wave, destroying entities still alive, before spawning the next one.
        for(int i = curwave.Count - 1; i >= 0; i--)
        {
            if(curwave[i])
            {
                Destroy(curwave[i].gameObject);
            }
            curwave.RemoveAt(i);
        }
        curwave = new List<Being>();
        // Lowered before Update reads it again, so Update's wavecount == 1 check means the first
        // list in wavelist has been spawned.
        wavecount -= 1;
        for(int i = 0; i < wave.Count; i++)
        {
            // Enemies appear 3 units in front of the enemy spawn point.
            var inst = Instantiate(wave[i], enemyspawnpoint.position + enemyspawnpoint.forward * 3f, Quaternion.identity);
            curwave.Add(inst);
        }
        for(int i = 0; i < curwave.Count; i++)
        {
            // Each new enemy adds its own transform to its ignore list.
            curwave[i].ignore.Add(curwave[i].transform);
        }
        yield return new WaitForSeconds(1f);
        // Re-enables the empty-wave check in Update one second after spawning.
        respawn = true;
        yield return null;
    }
    // set a challenge mode
    public void SetChallenge(string type, Material winmat, float timer, int songint, string[] challenges, int[] challengecounts, GameObject prefab, Color skybox, List<List<Being>> waves, int[] rewards, float range = 4)
    {
        // A request made while a challenge is already running is ignored.
        if(challenge)
        {
            return;
        }

        // set values relevant to the challenge
        respawn = true;
        // The map is placed 2000 units up and must hold a child named spawnpoint. Wave, race and
        // boss modes also look up children named enemyspawnpoint, goal and boss.
        map = Instantiate(prefab, Vector3.up * 2000f, prefab.transform.rotation);
        spawnpoint = map.transform.Find("spawnpoint").position;
        conditionlist = new List<string>();
        counts = new List<int>();
        p.music.overRide = true;
        p.music.songint = songint;
        for(int i = 0; i < p.players.Length; i++)
        {
            // Positions are kept in prevpositions, and players are spread 10 units apart along x
            // from the spawn point.
            prevpositions[i] = p.players[i].transform.position;
            p.players[i].transform.position = spawnpoint + Vector3.right * 10 * i;
            p.players[i].d.range = range;
            p.players[i].d.victorymat = winmat;
            // Each player's Dmanager gets its own copies of the condition names and counts.
            p.players[i].d.conditionlist = challenges.ToList();
            p.players[i].d.counts = challengecounts.ToList();
            p.players[i].d.challenge = true;
            p.players[i].vel = Vector3.zero;
            p.players[i].maincam.backgroundColor = skybox;
        }
        
        // set wave specific values
        if(type.Contains("wave"))
        {
            wavelist = waves;
            // One more than the number of waves, because repopulatewave lowers it before the first
            // wave spawns.
            wavecount = waves.Count + 1;
            enemyspawnpoint = map.transform.Find("enemyspawnpoint");
            StartCoroutine(repopulatewave(wavelist[wavecount - 2]));
        }

        // set race specific stuff
        if(type.Contains("race"))
        {
            goal = map.transform.Find("goal");
        }

        // boss specific stuff
        if(type.Contains("boss"))
        {
            boss = map.transform.Find("boss").GetComponent<Being>();
        }

        // set challenge type and timer
        challengerewards = rewards;
        challengetype = type;
        // Both are kept so that EndChallenge can report maxtime - challengetime as the time used.
        challengetime = timer;
        maxtime = timer;
        challenge = true;
    }

    // end a challenge
    public void EndChallenge(bool win, int[] rewards = null)
    {
        Destroy(map);

        p.music.overRide = false;

        // Reports the time used, in challengetime units, so a "complete in under" condition can
        // still be met. With maxtime 60 and 20 left, the id is "elapsed40". This runs before
        // conditionlist is cleared below.
        SetCombo("elapsed" + (maxtime - challengetime));

        // if the wasn't a victory, we don't get the reward
        if(win == true)
        {
            // Each reward is an index into p.events, which is set true only on a win.
            for(int i = 0; i < rewards.Length; i++)
            {
                p.events[rewards[i]] = true;
            }
        }

        // destory all entities in the area
        for(int i = curwave.Count - 1; i >= 0; i--)
        {
            if(curwave[i])
            {
                Destroy(curwave[i].gameObject);
            }
            curwave.RemoveAt(i);
        }
        
        // reset player values
        for(int i = 0; i < p.players.Length; i++)
        {
            // Players return to p.ogpos, and their gravity origins and multipliers are emptied so
            // the challenge map no longer pulls them.
            p.players[i].transform.position = p.ogpos[i];
            p.players[i].origins = new List<Vector3>();
            p.players[i].multiplier = new List<float>();
            if(win == true)
            {
                p.particles[i].GetComponent<ParticleSystemRenderer>().material = victorymat;
                p.particles[i].Play();
            }
            p.players[i].visplane.material.SetFloat("grayScale", 0);
            p.players[i].maincam.backgroundColor = Color.black;
            if(win == false)
            {
                // After a loss givehealth is false, so finishing the next set of conditions does
                // not restore health.
                p.players[i].d.givehealth = false;
                
            }
            // With the challenge flag off, Update sees the emptied list and calls ResetCombos,
            // starting a new path.
            p.players[i].d.conditionlist.Clear();
            p.players[i].d.counts.Clear();

            // When this is called from player 0's Dmanager, as Update does, the last line clears
            // that player's own flag.
            if(i != 0)
            {
                p.players[i].d.challenge = false; 
            }
        }
        challenge = false;
    }

    // reset all combo conditions
    public void ResetCombos()
    {
        // Random.Range with int arguments excludes the upper bound, so this is always 1 and one
        // condition is added per reset.
        int conditioncount = Random.Range(1, 2);
        for(int i = 0; i < conditioncount; i++)
        {
            counts.Add(1);
            // A condition is a random entry of conditions and a random target joined by a space.
            // SetCombo later matches action ids against it with Contains.
            var condition = conditions[Random.Range(0, conditions.Length)] + " " + targets[Random.Range(0, targets.Length)];
            if(condition.Contains("hit hutperson"))
            {
                condition = condition.Replace("hutperson", "GUN");
            }
            conditionlist.Add(condition);
            speaker.clip = sounds[2];
            
            // The sound plays only when givehealth is already true, so a reset after a lost
            // challenge is silent.
            if(givehealth == true)
            {
                speaker.Play();
            }
            
        }
        

        givehealth = true;

    }

    // set player combos
    public void SetCombo(string id)
    {
        // Each action adds 1 to the combo, except slides, which add Time.deltaTime each frame they
        // are reported, about 1 per second.
        float cost = 1;
        if(id.Contains("slide"))
        {
            cost = Time.deltaTime;
        }
        // Any action resets the combo timer and then reports "reach combo N" as its own id. That
        // id contains "combo", so the recursion stops after one level.
        if(!id.Contains("combo"))
        {
            timer = 5;
            totalcombo += cost;
            SetCombo("reach combo " + totalcombo);
        }

        if(id.Contains("hit"))
        {
            // Hits and kills nudge the arm half a unit along the camera's forward direction.
            playerscript.arms[2].position += playerscript.cam.transform.forward / 2;
        }
        if(id.Contains("kill"))
        {
            playerscript.arms[2].position += playerscript.cam.transform.forward / 2;
        }

        for(int i = 0; i < conditionlist.Count; i++)
        {
            // The time EndChallenge reports counts for a "complete in under" condition it beats.
            if(conditionlist[i].Contains("complete in under") && id.Contains("elapsed"))
            {
                
                float elapsed = float.Parse(id.Replace("elapsed", ""));
                // For "complete in under 30 seconds" and an id of "elapsed25", 25 < 30, so id
                // becomes the condition text and matches it just below.
                float time = float.Parse(conditionlist[i].Replace("complete in under ", "").Replace(" seconds", ""));
                if(elapsed < time)
                {
                    id = conditionlist[i];
                }
            }
            // Matching is by substring: the condition text must contain the whole id.
            if(conditionlist[i].Contains(id) == true)
            {
                counts[i] -= 1;
                desiredColor = Color.magenta;
                colortimer = 100f;
                particulates.Emit(50);
                speaker.clip = sounds[0];
                speaker.Play();
            }
            // Guards against i running past the end of counts.
            if(counts.Count - 1 >= i)
            {
                if(counts[i] == 0)
                {
                    counts.Remove(counts[i]);
                    conditionlist.Remove(conditionlist[i]);
                    desiredColor = Color.green;
                    colortimer = 100f;
                    speaker.clip = sounds[1];
                    speaker.Play();
                    particulates.Emit(100);
                    // The next condition has moved into index i, so it is checked next.
                    i--;
                }

            }

        }

    }
}
