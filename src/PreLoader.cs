/*
 * Runs a split-screen scene: Awake loads effect prefabs and textures from Resources, then gives
 * each player its own render texture, visplane quad, particle material, dialogue component and
 * one-member party, cloning player 0's parts for any player that lacks them. Every frame, Update
 * switches tracked level objects on or off by distance, runs two event checks, tilts each visplane
 * with its player's motion, and starts the next queued text line for any player who is not already
 * talking. Dialogue enters a player's textqueue through GenerateText, SendText or ForceText and
 * leaves through PlayOutText, with istalking as the flag they share. parties, players, particles,
 * rtexs and ogpos all use the same player index, and vel uses 20 plus that index. TakeDamage and
 * FindVelocity turn collisions into damage and knockback, and Respawn resets one player or, when
 * every player is down, the level as well.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Random = UnityEngine.Random;


public class PreLoader : MonoBehaviour
{
    public GameObject seeya;
    public GameObject blood;
    public GameObject hit;
    public GameObject poisonspit;
    public Texture2D[] poisonimg;
    public GameObject fireball;
    public Texture2D[] fireimg;
    public Texture2D[] combo;
    public lightbullet lightbullet;
    public lighterbullet lighterbullet;
    public lightbullet bossbullet;
    public GameObject[] enemys;

    public List<Transform> interests;
    public Transform[] priorities;
    public PlayerController[] players;
    public List<Transform[]> parties;
    public LayerMask damagelayers;
    public AudioManager audiomanager;
    /// <summary>
    /// RespawnAnim keeps its SmoothDamp state in slot 20 + i, so this 26-slot array covers player
    /// indices 0 to 5.
    /// </summary>
    public Vector3[] vel = new Vector3[26];
    public RenderTexture[] rtexs;
    public forever hall;
    public Boss boss;
    /// <summary>
    /// Update reads index 4 to start the boss text and index 101 to gate the race challenge
    /// trigger, so the array needs at least 102 entries.
    /// </summary>
    public bool[] events;
    /// <summary>
    /// Awake fills this with combo, fireimg and poisonimg in that order. combo is not loaded there,
    /// so it keeps whatever it held before Awake.
    /// </summary>
    public Texture2D[][] folder;
    public LayerMask groundMask;
    public List<GameObject> curgame;
    /// <summary>
    /// Spawn positions by player index, used by Respawn.
    /// </summary>
    public Vector3[] ogpos;
    public MusicManager music;
    public List<ParticleSystem> particles;
    public List<RenderTexture> fmvtexs;
    public List<VideoPlayer> fmvplayers;
    public GameObject[] maps;
    public Being[] catalogue;
    public Gravity[] gravity;
    public List<Being> allbeings;
    public List<Material> matcat;
    public List<int> artifacts;
    public Material ptmat;
    public Button ptButton;
    /// <summary>
    /// Pool of names. After the three parts of a line are joined, every % in it is replaced by one
    /// name picked at random, so each % in that line gets the same name.
    /// </summary>
    public string[] names =
    {
        "run run",
        "dipple dapper",
        "genus",
        "endenimous",
        "camille",
        "xeno",
        "foolish",
        "fives",
        "duke",
        "runny",
        "jacob with the cake",
        "nipple snapper",
        "old man chapper",
        "aiden",
        "erotic noise, \n otherwise known as ethanol, Anyways,"
    };
    public string[] subject1 =
    {
        "I", "Me", "You", "Person that I am", "An alkaloid like I", "My soul", "The wolf in me", "I am nothing but a %, I", "%", "I am %,", "I know about %, they"
    };

    public string[] verb1 =
    {
        "like to be",
        "likes to be",
        "want to be",
        "wants to be",
        "will eat at the concept of being",
        "will laugh at the idea of being",
        "will not be",
        "won't be",
        "can't be",
        "will be",
        "can be",
        "is impossible to be"
    };

    public string[] finisher1 =
    {
        "hacked",
        "digitally compromised",
        "befriended",
        "friend",
        "party member",
        "cult follower",
        "friendly friend",
        "chum",
        "cursed",
        "chums",
        "2 armed individual",
        "freak",
        "no arms",
        "%."
    };

    private void Awake()
    {
        // Each call loads from a path under a Resources folder. folder is built only after fireimg
        // and poisonimg are loaded, so it holds the loaded arrays.
        seeya = Resources.Load<GameObject>("PreLoad/seeya");
        blood = Resources.Load<GameObject>("PreLoad/blood");
        poisonspit = Resources.Load<GameObject>("PreLoad/poisonspit");
        poisonimg = Resources.LoadAll<Texture2D>("PreLoad/poisongas");
        fireball = Resources.Load<GameObject>("PreLoad/fireball");
        fireimg = Resources.LoadAll<Texture2D>("PreLoad/fire");
        lightbullet = Resources.Load<lightbullet>("PreLoad/lightbullet");
        bossbullet = Resources.Load<lightbullet>("PreLoad/bossbullet");
        lighterbullet = Resources.Load<lighterbullet>("PreLoad/lighterbullet");
        folder = new[] { combo, fireimg, poisonimg };

        // rtexs[i] becomes player i's camera target, so this must find at least players.Length
        // textures.
        rtexs = Resources.LoadAll<RenderTexture>("Preload/rtexs");
        parties = new List<Transform[]>();
        // Starts from the hall's existing list and appends every player's transform. The result
        // replaces both hall.players and priorities at the end of Awake.
        List<Transform> newinterests = hall.players.ToList();
        for (int i = 0; i < players.Length; i++)
        {
            // Each party begins as just the player's own transform. parties[i] and
            // players[i].party start as the same array, but AddToParty and RemoveFromParty assign
            // new arrays to parties[i] only.
            players[i].party = new[] { players[i].transform };
            parties.Add(players[i].party);
            players[i].textqueue = new List<string>();
            // A player without its own visplane gets a copy of player 0's, under the same parent
            // and at the same scale. particles[i] is set by index, so that list must already have
            // an entry for every player.
            if (players[i].visplane == null)
            {
                players[i].visplane = Instantiate(players[0].visplane, players[0].visplane.transform.parent)
                    .GetComponent<Renderer>();
                players[i].visplane.transform.localScale = players[0].visplane.transform.localScale;
                particles[i] = players[i].visplane.transform.GetChild(0).GetComponent<ParticleSystem>();
            }

            ParticleSystemRenderer m = players[i].particle.GetComponent<ParticleSystemRenderer>();
            // Instantiating the material gives this player its own copy, so changes to particlemat
            // do not reach other players' particles.
            m.material = Instantiate(m.material);
            players[i].particlemat = m.material;
            if (players[i].d == null)
            {
                // A missing d is cloned from player 0's under this player. It is then pointed back
                // at this player, given its index as vel, and given the text object at child 1 of
                // child 1 of this player's main camera as its console.
                players[i].d = Instantiate(players[0].d, players[i].transform);
                players[i].d.playerscript = players[i];
                players[i].d.vel = i;
                players[i].d.console = players[i].maincam.transform.GetChild(1).GetChild(1).GetComponent<TMP_Text>();
            }

            // Spreads the visplanes side by side: player i moves 25 * i right and 0.1 * i forward,
            // so player 2 ends up 50 units right and 0.2 forward.
            players[i].visplane.transform.position +=
                (Vector3.right * 25f + Vector3.forward / 10f) *
                i;
            // Narrows the view slightly; for example, 60 degrees becomes about 54.5.
            players[i].maincam.fieldOfView /= 1.1f;
            players[i].maincam.targetTexture = rtexs[i];
            players[i].visplane.material = Instantiate(players[i].visplane.material);
            players[i].visplane.material.mainTexture = rtexs[i];
            newinterests.Add(players[i].transform);
        }

        // Shrinks the shared visplane parent to fit all views. players.Length / 1.5f is float
        // division, so 3 players divide the scale by 2, while 1 player divides it by about 0.67,
        // enlarging it 1.5 times.
        players[0].visplane.transform.parent.localScale /= players.Length / 1.5f;

        hall.players = newinterests.ToArray();
        priorities = newinterests.ToArray();
    }

    public void ShowChallenges()
    {
        
    }
    private void Update()
    {
        // The button is visible only while player 0 is paused.
        ptButton.gameObject.SetActive(players[0].isPause);
        for (int i = 0; i < curgame.Count; i++)
        {
            // Destroyed objects test false here. RemoveAt(i--) keeps i on the element that slid
            // into this slot, so that element is not skipped.
            if (!curgame[i])
            {
                curgame.RemoveAt(i--);
                continue;
            }

            // Objects tagged active are never switched off by distance.
            if (curgame[i].tag == "active") continue;
            // An object is switched off only when every player is more than 300 units from it, and
            // SetActive is called only when the state actually changes.
            bool shouldDeactivate = players.All(player => Vector3.Distance(curgame[i].transform.position, player.transform.position) > 300f);
            if (curgame[i].activeSelf != !shouldDeactivate)
                curgame[i].SetActive(!shouldDeactivate);
            
        }
        
        // Runs once: setting hall.isboss at the end stops the four lines from being queued again
        // on later frames.
        if (events[4] && !hall.isboss)
        {
            for (int i = 0; i < players.Length; i++)
            {
                ForceText(players[i], new[]
                {
                    "i have so much more to tell you",
                    "my friend",
                    "im grateful for my shame",
                    "seek that which is at the end"
                });
            }

            hall.isboss = true;
        }

        // Checked every frame: while events[101] is false and any collider on playerMask is within
        // 10 units of this point, SetChallenge is called again. Nothing in this class sets
        // events[101].
        if (!events[101] && Physics.CheckSphere(new Vector3(-9,-100,-9), 10f, playerMask))
        {
            players[0].d.SetChallenge("race", matcat[1],  120f,5, new[]
            {
                "slide for 5 seconds",
                "complete in under 60 seconds"
            }, new[] { 1, 1 }, maps[1], Color.blue, null, new[] { 101 }, 4f);
        }
        for (int i = 0; i < players.Length; i++)
        {
            // Tilts each view with its player's motion. X is 90 minus sin(3t)/5 times forward
            // speed, plus slidetime, plus a slow sway of up to 5 degrees; Y follows sideways
            // speed. For example, at forward speed 10 with sin(3t) = 1, the X angle drops by 2
            // degrees.
            players[i].visplane.transform.eulerAngles = new Vector3(
                90f - Mathf.Sin(Time.time * 3f) / 5f * Dot(players[i].velocity, players[i].transform.forward) +
                players[i].slidetime + Mathf.Sin(Time.time - 5f) * 5f,
                -Mathf.Sin(Time.time) * Dot(players[i].velocity, players[i].transform.right) / 5f, 180f);
            // A player shows only one line at a time; PlayOutText clears istalking once that line
            // is done.
            if (players[i].textqueue.Count > 0 && !players[i].istalking)
            {
                Debug.Log(players[i].textqueue[0]);
                players[i].istalking = true;
                StartCoroutine(PlayOutText(players[i], players[i].textqueue[0]));
                // Remove drops the first string equal to the one just started, which is the line
                // at index 0.
                players[i].textqueue.Remove(
                    players[i].textqueue[0]);
            }
        }
    }

    public Vector3 LookAt(Vector3 target, Vector3 origin, Vector3 offset)
    {
        // Returns only the Euler angles that face from origin toward target, plus offset; nothing
        // is rotated.
        return Quaternion.LookRotation(target - origin).eulerAngles + offset;
    }

    /// <summary>
    /// Layer filter for the race trigger sphere checked in Update.
    /// </summary>
    public LayerMask playerMask;

    /// <summary>
    /// Adds t, unless it is already there, to the party at index by building a new array, then
    /// plays the recruit effect and sound for that player.
    /// </summary>
    public void AddToParty(Transform t, int index)
    {
        List<Transform> party = parties[index].ToList();
        if (!party.Contains(t)) party.Add(t);
        parties[index] = party.ToArray();
        // The player's particle system switches to the shared material matcat[4] and plays, then
        // the fourth sound of the d component plays.
        particles[index].GetComponent<ParticleSystemRenderer>().material = matcat[4];
        particles[index].Play();
        players[index].d.speaker.clip = players[index].d.sounds[3];
        players[index].d.speaker.Play();
    }

    public void RemoveFromParty(Transform t, bool announce = true)
    {
        // t is removed from every party that holds it, and each such party's player gets the loss
        // line unless announce is false.
        for (int i = 0; i < parties.Count; i++)
            if (parties[i].Contains(t))
            {
                List<Transform> p = parties[i].ToList();
                p.Remove(t);
                parties[i] = p.ToArray();
                if (announce) ForceText(players[i], new[] { "party member lost :(" });
            }
    }
    public void GenerateText(Transform t, string id, string[] preferredsubject1 = null, string[] preferredverb1 = null,
        string[] preferredfinisher1 = null, string[] preferrednames = null)
    {
        for (int i = 0; i < players.Length; i++)
        {
            // Skips any player standing exactly on t's position, which includes t itself when t is
            // a player.
            if (players[i].transform.position == t.position) continue;

            // A player gets a line only while holding interact above 0.1, not already talking, and
            // within 5 units of t. Every player who qualifies gets a line from the same call.
            if (players[i].pI.actions["interact"].ReadValue<float>() > 0.1f && !players[i].istalking &&
                Vector3.Distance(players[i].transform.position, t.position) < 5f)
            {
                var subjectlist = new List<string>();
                // For each base entry that contains a preferred fragment, the fragment itself, not
                // the base entry, is added once. With preferredverb1 = { "be" }, all 12 verbs
                // contain it, so verblist holds "be" 12 times and the verb line reads just "be".
                if (preferredsubject1 != null)
                    for (var j = 0; j < subject1.Length; j++)
                    for (var k = 0; k < preferredsubject1.Length; k++)
                        if (subject1[j].Contains(preferredsubject1[k]))
                            subjectlist.Add(preferredsubject1[k]);

                var verblist = new List<string>();
                if (preferredverb1 != null)
                    for (var j = 0; j < verb1.Length; j++)
                    for (var k = 0; k < preferredverb1.Length; k++)
                        if (verb1[j].Contains(preferredverb1[k]))
                            verblist.Add(preferredverb1[k]);

                var finisherlist = new List<string>();
                if (preferredfinisher1 != null)
                    for (var j = 0; j < finisher1.Length; j++)
                    for (var k = 0; k < preferredfinisher1.Length; k++)
                        if (finisher1[j].Contains(preferredfinisher1[k]))
                            finisherlist.Add(preferredfinisher1[k]);

                var namelist = new List<string>();
                if (preferrednames != null)
                    for (var j = 0; j < names.Length; j++)
                    for (var k = 0; k < preferrednames.Length; k++)
                        if (names[j].Contains(preferrednames[k]))
                            namelist.Add(preferrednames[k]);


                // Any list left empty, because nothing was preferred or nothing matched, falls
                // back to the whole base array.
                if (subjectlist.Count == 0) subjectlist = subject1.ToList();

                if (verblist.Count == 0) verblist = verb1.ToList();

                if (finisherlist.Count == 0) finisherlist = finisher1.ToList();

                if (namelist.Count == 0) namelist = names.ToList();

                Debug.Log(finisher1.Length);
                int a = Random.Range(0, subjectlist.Count);
                int b = Random.Range(0, verblist.Count);
                int c = Random.Range(0, finisherlist.Count);
                int d = Random.Range(0, namelist.Count);
                var text = (subjectlist[a] + "\n  " + verblist[b] + "\n     " + finisherlist[c]).Replace("%", namelist[d]);
                var isfriend = false;
                var toadd = new[] { "friend", "chum", "partner", "party", "member" };
                var exception = new[] { "n't", "not", "laughs" };
                for (var l = 0; l < toadd.Length; l++)
                    if (text.Contains(toadd[l]))
                        isfriend = true;
                for (var l = 0; l < exception.Length; l++)
                    if (text.Contains(exception[l]))
                        isfriend = false;
                if (isfriend)
                {
                    AddToParty(t, i);
                    Debug.Log(t.gameObject.name + " is now a friendling");
                }

                // The combo is set and the line queued whether or not t joined the party; Update
                // plays the line later.
                players[i].d.SetCombo(id);
                players[i].textqueue.Add(text);
            }
        }
    }
    
       public bool SendText(Transform t, string id, string[] subjects, string[] verbs,
        string[] finishers, string[] preferrednames = null, bool forcefriend = false)
    {
        // Unlike GenerateText, the given arrays are used as they are and must each be non-empty.
        // Only the first player who qualifies gets the line, and the method then returns true.
        for (int i = 0; i < players.Length; i++)
        {
            if (players[i].transform.position == t.position) continue;

            if (players[i].pI.actions["interact"].ReadValue<float>() > 0.1f && !players[i].istalking &&
                Vector3.Distance(players[i].transform.position, t.position) < 5f)
            {

                var namelist = new List<string>();
                if (preferrednames != null)
                    namelist = preferrednames.ToList();


                Debug.Log(finisher1.Length);
               

                if (namelist.Count == 0) namelist = names.ToList();

                int a = Random.Range(0, subjects.Length);
                int b = Random.Range(0, verbs.Length);
                int c = Random.Range(0, finishers.Length);
                int d = Random.Range(0, namelist.Count);
                var text = (subjects[a] + "\n  " + verbs[b] + "\n     " + finishers[c]).Replace("%", namelist[d]);
                var isfriend = false;
                // A longer keyword list than GenerateText's, matched by substring over the joined
                // text.
                var toadd = new[]
                {
                    "friend", "chum", "partner", "party", "member", "bust", "rare", "amazing", "blessed",
                    "lose control", "phenomenal", "hack", "compromise", "convince", "charm"
                };
                var exception = new[] { "n't", "not", "laughs" };
                for (var l = 0; l < toadd.Length; l++)
                    if (text.Contains(toadd[l]))
                        isfriend = true;
                for (var l = 0; l < exception.Length; l++)
                    if (text.Contains(exception[l]))
                        isfriend = false;
                // forcefriend is applied after the exceptions, so it wins even over text
                // containing not.
                if (forcefriend) isfriend = true;
                if (isfriend)
                {
                    AddToParty(t, i);
                    Debug.Log(t.gameObject.name + " is now a friendling");
                }

                players[i].d.SetCombo(id);
                players[i].textqueue.Add(text);
                return true;
            }
        }
        return false;
    }
       
           /// <summary>
           /// Queues every line of text, in order, for the first qualifying player within range and
           /// returns true, or returns false when no player qualifies.
           /// </summary>
           public bool SendText(Transform t, string id, string[] text, string[] preferrednames = null, bool forcefriend = false, float range = 5f)
    {
        for (int i = 0; i < players.Length; i++)
        {
            if (players[i].transform.position == t.position) continue;

            if (players[i].pI.actions["interact"].ReadValue<float>() > 0.1f && !players[i].istalking &&
                Vector3.Distance(players[i].transform.position, t.position) < range)
            {

                var namelist = new List<string>();
                if (preferrednames != null)
                    namelist = preferrednames.ToList();


                Debug.Log(finisher1.Length);
               

                if (namelist.Count == 0) namelist = names.ToList();

               
               
                // Here text is an array, so Contains compares whole lines: only a line exactly
                // equal to a keyword, such as "friend", counts, and a line like "my friend" does
                // not. forcefriend is only the starting value, so a line exactly equal to an
                // exception still cancels it.
                var isfriend = forcefriend;
                var toadd = new[]
                {
                    "friend", "chum", "partner", "party", "member", "bust", "rare", "amazing", "blessed",
                    "lose control", "phenomenal", "hack", "compromise", "convince", "charm"
                };
                var exception = new[] { "n't", "not", "laughs" };
                for (var l = 0; l < toadd.Length; l++)
                    if (text.Contains(toadd[l]))
                        isfriend = true;
                for (var l = 0; l < exception.Length; l++)
                    if (text.Contains(exception[l]))
                        isfriend = false;
                if (isfriend)
                {
                    AddToParty(t, i);
                    Debug.Log(t.gameObject.name + " is now a friendling");
                }

                players[i].d.SetCombo(id);
                players[i].textqueue.AddRange(text);
                return true;
            }
        }
        return false;
    }

    public void Respawn(int index = 0)
    {
        // When every player is at 0 health or below, the whole level resets; otherwise only the
        // player at index does.
        if (players.All(player => player.health <= 0))
        {
            
            // Each tracked object and its active descendants are destroyed. The entries stay in
            // curgame, and Update removes them once they test as destroyed.
            for (int i = 0; i < curgame.Count; i++)
            {
                if (curgame[i] == null) continue;
                FindAllParents(curgame[i].transform);
                List<Transform> children = FindAllChildren(curgame[i].transform);
                for (int j = 0; j < children.Count; j++) 
                    {
                    if (children[j].gameObject)
                    Destroy(children[j].gameObject);
                }
                Destroy(curgame[i]);
            }
            for (int i = 0; i < players.Length; i++)
            {
                // Each player returns to its spawn with 100 health, a one-member party, a zeroed
                // rotation with rotation frozen, and talking cleared so that queued text can play
                // again.
                parties[i] = new[] { players[i].transform };
                players[i].transform.position = ogpos[i];
                players[i].health = 100;
                players[i].rb.freezeRotation = true;
                players[i].transform.eulerAngles = Vector3.zero;
                players[i].istalking = false;
                StartCoroutine(RespawnAnim(i));
            }

            // The hall chain restarts from the hall object, with the next piece placed 114.69
            // units along x from it.
            hall.halls = 0;
            hall.newhall = hall.gameObject;
            hall.nxt = hall.transform.position;
            hall.nxt = new Vector3(hall.nxt.x + 114.69f, hall.nxt.y, hall.nxt.z);
            boss.health = boss.maxHealth;
            interests.Clear();
            // Every AudioSource on the music object restarts from the beginning.
            List<AudioSource> audios = music.GetComponents<AudioSource>().ToList();
            for (int j = 0; j < audios.Count; j++) audios[j].Play(0UL);
            if (hall.isboss)
            {
                hall.hallcount = 0;
                return;
            }
        }
        else
        {
            // The same per-player reset as above, for one player only; the level and the other
            // players are left as they are.
            parties[index] = new[] { players[index].transform };
            players[index].transform.position = ogpos[index];
            players[index].health = 100;
            players[index].rb.freezeRotation = true;
            players[index].transform.eulerAngles = Vector3.zero;
            players[index].istalking = false;
            StartCoroutine(RespawnAnim(index));
        }
    }

    IEnumerator RespawnAnim(int i)
    {
        // For the first second, the camera's target texture is removed while the visplane shrinks
        // toward zero. With a 0.1 smooth time, it is near zero well before that second ends.
        Camera cam = players[i].cam.GetComponent<Camera>();
        RenderTexture rtex = cam.targetTexture;
        cam.targetTexture = null;

        var ogscale = players[i].visplane.transform.localScale;
        var startTime = Time.time;
        var duration = 1f;
        while (Time.time - startTime < duration)
        {
            players[i].visplane.transform.localScale = Vector3.SmoothDamp(players[i].visplane.transform.localScale,
                Vector3.zero, ref vel[20 + i], 0.1f);
            yield return null;
        }

        // The texture goes back and the visplane grows to its earlier scale over another second,
        // with vel[20 + i] carrying over between the two phases. The death is counted only after
        // both phases finish.
        cam.targetTexture = rtex;
        startTime = Time.time;
        while (Time.time - startTime < duration)
        {
            players[i].visplane.transform.localScale = Vector3.SmoothDamp(players[i].visplane.transform.localScale,
                ogscale, ref vel[20 + i], 0.1f);
            yield return null;
        }

        players[i].deaths++;
    }
    public List<Transform> FindAllChildren(Transform parent)
    {
        // GetComponentsInChildren includes the parent itself as well as its active descendants.
        Transform[] children = parent.GetComponentsInChildren<Transform>();
        return children.ToList();
    }


    /// <summary>
    /// Walks up from child, nearest parent first, stopping at the root or after 100 levels.
    /// </summary>
    public List<Transform> FindAllParents(Transform child)
    {
        Transform parent = child.transform.parent;
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < 100; i++)
        {
            if (parent == null) break;
            list.Add(parent);
            parent = parent.parent;
        }

        return list;
    }

    public void ForceText(PlayerController player, string[] text)
    {
        // Lines are queued regardless of distance or input; Update still plays them one at a time.
        player.textqueue.AddRange(text);
    }

    /// <summary>
    /// Types the words one character per 0.01 real seconds, so a 40-character line takes at least
    /// 0.4 seconds even when time is scaled or paused. It then waits for interact to reach 0.4,
    /// which passes at once if the button is held, and a further 0.25 seconds before clearing
    /// istalking. Clearing istalking lets Update and the text methods start the next line.
    /// </summary>
    IEnumerator PlayOutText(PlayerController player, String words)
    {
        player.istalking = true;
        player.d.console.text = "";
        for (var i = 0; i < words.Length; i++)
        {
            player.d.console.text += words[i];
            yield return new WaitForSecondsRealtime(0.01f);
        }

        while (player.pI.actions["interact"].ReadValue<float>() < 0.4)
        {
            yield return null;
        }

        yield return new WaitForSecondsRealtime(0.25f);
        player.istalking = false;
    }

    /// <summary>
    /// Works out damage to col from its speed relative to rb, depending on col's tag and on whether
    /// rb's rotation is frozen, then applies the threshold, sound and blood. Any result below 5
    /// comes back as 0.
    /// </summary>
    public float TakeDamage(GameObject col, Rigidbody rb, float defense, float poise, string id, AudioSource hitsound,
        bool speedparry = true)
    {
        float dam = 0;
        float spd = rb.velocity.magnitude;
        // Returns 0 with no effect unless some priority is within 100 units of rb.
        if (!priorities.Any(pri => Vector3.Distance(pri.position, rb.position) < 100f)) return 0;
        if (col.gameObject.tag is "player" && rb.freezeRotation)
        {
            PlayerController player = col.gameObject.GetComponent<PlayerController>();
            float playerspeed = (player.velocity - rb.velocity).magnitude;
            // With speedparry, when rb moves faster than the player, the relative speed is cut to
            // a fifth. Relative speed 40 against defense 10 gives 30 damage when rb is slower, but
            // 40 / 5 - 10 = -2, so 0, when rb is faster.
            if (spd > player.velocity.magnitude & speedparry) playerspeed /= 5f;
            dam = playerspeed - defense;
            // Above 5 damage, the player is knocked away from rb at speed 10, plus an upward part
            // of relative speed / 30 (about 1.3 for speed 40), and loses punch and airtime.
            if (dam > 5)
            {
                player.d.SetCombo(id);
                player.velocity = Vector3.zero;

                player.velocity = (player.transform.position - rb.transform.position).normalized * 10 +
                                  Vector3.up * playerspeed / 30;
                player.punch = false;
                player.airtime = 0;
            }
            else dam = 0;
        }

        // When rb's rotation is free, damage is the plain relative speed, with no defense and no
        // knockback.
        if (col.gameObject.tag is "player" && !rb.freezeRotation)
        {
            PlayerController player = col.gameObject.GetComponent<PlayerController>();
            dam = (player.velocity - rb.velocity).magnitude;
            if (dam >= 5)
            {
                player.d.SetCombo(id);
            }
            else dam = 0;
        }

        // die33 bodies use their own Rigidbody's speed with the same parry cut, but no defense.
        if (col.gameObject.tag is "die33")
        {
            Rigidbody playerrb = col.gameObject.GetComponent<Rigidbody>();
            float playerspeed = (playerrb.velocity - rb.velocity).magnitude;
            if (spd > playerrb.velocity.magnitude & speedparry) playerspeed /= 5f;
            dam = playerspeed;
            if (dam < 5) dam = 0;
        }

        // The multiplier is added, not multiplied, even to 0, so a value of 5 or more makes any
        // contact count.
        if (col.GetComponent<DMultiplier>()) dam += col.GetComponent<DMultiplier>().dmultiplier;
        if (dam >= 5)
        {
            Debug.Log(dam.ToString() + col.gameObject.name);
            Instantiate(blood, Vector3.Lerp(col.transform.position, rb.transform.position, 0.5f), Quaternion.identity);
            // Volume scales with damage: 7.5 damage plays at half volume, and 15 or more plays at
            // full.
            hitsound.volume = dam / 15;
            hitsound.Play();
        }
        else dam = 0;

        Debug.Log(col.tag + ": " + dam.ToString());
        return dam;
    }

    /// <summary>
    /// Returns the relative velocity between col and rb times 100. For a player, it also applies
    /// the same knockback as TakeDamage with no damage threshold. Tags other than player and die33
    /// return zero.
    /// </summary>
    public Vector3 FindVelocity(GameObject col, Rigidbody rb)
    {
        Vector3 velocity = Vector3.zero;
        if (col.gameObject.tag is "player")
        {
            PlayerController player = col.gameObject.GetComponent<PlayerController>();
            velocity = player.velocity - rb.velocity;
            player.velocity = Vector3.zero;

            player.velocity = (player.transform.position - rb.transform.position).normalized * 10 +
                              Vector3.up * velocity.magnitude / 30;
            player.punch = false;
        }

        if (col.gameObject.tag is "die33")
            velocity = col.gameObject.GetComponent<Rigidbody>().velocity - rb.velocity;
        Debug.Log(col.tag + ": " + velocity.ToString());
        return velocity * 100;
    }

    /// <summary>
    /// Angle of uv in radians from atan2, between -π and π; (0, 1) gives π/2.
    /// </summary>
    public float theta(Vector2 uv)
    {
        return Mathf.Atan2(uv.y, uv.x);
    }

    /// <summary>
    /// Returns the aim of the nearest priority within 50 units; each priority must have a
    /// PlayerController. Only when there is none, it returns the nearest interest within 50 units.
    /// The distance carries over between the two loops, so that interest must also be nearer than
    /// every priority.
    /// </summary>
    public Transform findClosest(Transform t, Transform[] priority = null, List<Transform> ignore = null)
    {
        float distance = Mathf.Infinity;
        Transform closest = null;
        if (priority == null) priority = priorities;
        if (ignore == null) ignore = new List<Transform>();
        foreach (Transform T in priority)
        {
            if (T != t && !ignore.Contains(T))
            {
                float dis = Vector3.Distance(t.position, T.position);
                if (dis < distance)
                {
                    distance = dis;
                    if (Vector3.Distance(T.position, t.position) <= 50)
                        closest = T;
                }
            }
        }
        if (closest) return closest.GetComponent<PlayerController>().aim;

        foreach (Transform T in interests)
        {
            // The final T test skips interests whose objects were destroyed but are still in the
            // list.
            if (T != t && !ignore.Contains(T) && T)
            {
                float dis = Vector3.Distance(t.position, T.position);
                if (dis < distance)
                {
                    distance = dis;
                    if (Vector3.Distance(T.position, t.position) <= 50) closest = T;
                }
            }
        }

        return closest;
    }

    public IEnumerator SMACK(int id)
    {
        // Sets grayScale on this player's own visplane material for 0.25 scaled seconds, so a zero
        // time scale keeps it gray.
        players[id].visplane.material.SetFloat("grayScale", 2);
        yield return new WaitForSeconds(0.25f);
        players[id].visplane.material.SetFloat("grayScale", 0);
        yield return null;
    }

    /// <summary>
    /// Gives the same result as Vector3.Dot; Update uses it for the visplane tilt.
    /// </summary>
    public float Dot(Vector3 f1, Vector3 f2)
    {
        return f1.x * f2.x + f1.y * f2.y + f1.z * f2.z;
    }


    /// <summary>
    /// Interests are only a fallback target in findClosest and are cleared by Respawn. The list
    /// allows duplicates, and RemoveInterest takes out one copy at a time.
    /// </summary>
    public void AddInterest(Transform interest)
    {
        interests.Add(interest);
    }

    public void RemoveInterest(Transform interest)
    {
        interests.Remove(interest);
    }
}
