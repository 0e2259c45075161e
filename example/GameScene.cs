/*
 * Builds the whole playable scene in code and keeps handles to its main objects. Load resets the
 * engine and runs Build inside Engine.Load, so no Awake is sent until every object below exists,
 * and PlayerController.Awake can then find the Preloader by name. Build first registers the assets
 * that are looked up by path. It then fills the PreLoader, makes the ground and the players
 * through MakePlayer, and wires the boss, hall controller, music and audio to the PreLoader and to
 * each other.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.Video;

// The engine's part of loading the scene: the objects the start classes read, with blank
// placeholder assets registered under every path PreLoader loads.
public class GameScene
{
    /// <summary>
    /// Layer numbers that Build turns into bit masks: GroundLayer gives 1 &lt;&lt; 3 = 8 and
    /// PlayerLayer gives 1 &lt;&lt; 7 = 128.
    /// </summary>
    public const int GroundLayer = 3;
    public const int PlayerLayer = 7;

    public PreLoader preloader;
    public PlayerController[] players;
    public forever hall;
    public Boss boss;
    public MusicManager music;
    public AudioManager audio;

    /// <summary>
    /// Reset runs first, so objects, assets and time from an earlier load are gone and Random
    /// restarts from seed 0. Build runs synchronously, so the scene returned is complete and awake.
    /// </summary>
    public static GameScene Load(int count)
    {
        Engine.Reset();
        var scene = new GameScene();
        Engine.Load(() => scene.Build(count));
        return scene;
    }

    /// <summary>
    /// Makes a scene object; with no parent it sits at the root, where its local position is also
    /// its world position.
    /// </summary>
    public static GameObject Make(string name, Transform parent = null, Vector3 position = default)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>
    /// A prefab stays out of the scene; giving a path also registers it as an asset under that
    /// path.
    /// </summary>
    static GameObject Prefab(string name, string path = null)
    {
        var go = Engine.Prefab(name);
        if (path != null) Engine.Register(path, go);
        return go;
    }

    /// <summary>
    /// Builds an array from make(0) to make(count - 1); for example Many(3, f) gives { f(0), f(1),
    /// f(2) }.
    /// </summary>
    static T[] Many<T>(int count, System.Func<int, T> make) => Enumerable.Range(0, count).Select(make).ToArray();

    /// <summary>
    /// Every bullet prefab gets a collider of radius 0.1, an AudioSource and a T, and is registered
    /// as PreLoad/ plus its name; callers wire the T's fields afterwards.
    /// </summary>
    static GameObject Bullet<T>(string name) where T : MonoBehaviour
    {
        var go = Prefab(name, "PreLoad/" + name);
        go.AddComponent<SphereCollider>().radius = 0.1f;
        go.AddComponent<AudioSource>();
        go.AddComponent<T>();
        return go;
    }

    void Build(int count)
    {
        Prefab("seeya", "PreLoad/seeya");
        Prefab("blood", "PreLoad/blood");
        Prefab("fireball", "PreLoad/fireball");
        // Three 1x1 textures per effect, registered under indices 0 to 2.
        for (int i = 0; i < 3; i++)
        {
            Engine.Register("PreLoad/poisongas/" + i, new Texture2D(1, 1));
            Engine.Register("PreLoad/fire/" + i, new Texture2D(1, 1));
        }
        for (int i = 0; i < 4; i++) Engine.Register("Preload/rtexs/" + i, new RenderTexture(1, 1, 0));
        // The spit's Projectile gets the Rigidbody added beside it, with decay 100 and speed 500.
        var spit = Prefab("poisonspit", "PreLoad/poisonspit");
        spit.AddComponent<SphereCollider>().radius = 0.1f;
        var spitshot = spit.AddComponent<Projectile>();
        spitshot.rb = spit.AddComponent<Rigidbody>();
        spitshot.decay = 100;
        spitshot.speed = 500;
        // Both lightbullet prefabs are wired the same way: the Rigidbody made here and the
        // AudioSource that Bullet added.
        foreach (var b in new[] { Bullet<lightbullet>("lightbullet"), Bullet<lightbullet>("bossbullet") })
        {
            var shot = b.GetComponent<lightbullet>();
            shot.rb = b.AddComponent<Rigidbody>();
            shot.sound = b.GetComponent<AudioSource>();
        }
        var lighter = Bullet<lighterbullet>("lighterbullet");
        lighter.GetComponent<lighterbullet>().rb = lighter.AddComponent<Rigidbody>();

        // The object must keep the name Preloader, since PlayerController.Awake finds it by that
        // name.
        var p = preloader = Make("Preloader").AddComponent<PreLoader>();
        p.events = new bool[102];
        p.combo = Many(3, i => new Texture2D(1, 1));
        p.matcat = Many(6, i => new Material { name = "mat" + i }).ToList();
        p.ptmat = new Material();
        // One layer bit each: groundMask is 8, and playerMask and damagelayers are both 128.
        p.groundMask = 1 << GroundLayer;
        p.playerMask = 1 << PlayerLayer;
        p.damagelayers = 1 << PlayerLayer;
        // Four map prefabs, each with children on the line x 0, y 1: the spawn point at z 0, the
        // enemy spawn at z 20, a boss Being with 100 health at z 40 and the goal at z 60.
        p.maps = Many(4, i =>
        {
            var map = Prefab("map" + i);
            Make("spawnpoint", map.transform, new Vector3(0, 1, 0));
            Make("enemyspawnpoint", map.transform, new Vector3(0, 1, 20));
            Make("goal", map.transform, new Vector3(0, 1, 60));
            Make("boss", map.transform, new Vector3(0, 1, 40)).AddComponent<Being>().health = 100;
            return map;
        });
        p.catalogue = Many(3, i =>
        {
            var being = Prefab("being" + i).AddComponent<Being>();
            being.health = 10;
            return being;
        });
        // One spawn position per player, 10 units apart on x: count 3 gives (0, 1, 0), (10, 1, 0)
        // and (20, 1, 0). This must be set before MakePlayer runs, because it places each player
        // at its entry.
        p.ogpos = Many(count, i => new Vector3(10 * i, 1, 0));
        p.fmvtexs = new List<RenderTexture> { new RenderTexture(1, 1, 0) };
        p.fmvplayers = new List<VideoPlayer> { Make("video").AddComponent<VideoPlayer>() };
        p.ptButton = Make("pausebutton").AddComponent<Button>();

        // A sphere of radius 10000 centred at y -10000 has its top at y 0, so the ground checks of
        // players near the origin find it through groundMask.
        var ground = Make("ground", null, new Vector3(0, -10000, 0));
        ground.layer = GroundLayer;
        ground.AddComponent<SphereCollider>().radius = 10000;

        var views = Make("views");
        // Players are kept both on the scene, for the host, and on the PreLoader, where a player's
        // array index is what Respawn is given.
        players = p.players = Many(count, i => MakePlayer(i, p, views.transform));

        boss = p.boss = Make("boss", null, new Vector3(500, 0, 0)).AddComponent<Boss>();
        boss.health = boss.maxHealth = 100;
        boss.bossdeath = new VideoClip(2);
        // The hall controller treats its own object as the current hall and reaches the PreLoader
        // through p.
        hall = p.hall = Make("hall", null, new Vector3(30, 0, 0)).AddComponent<forever>();
        hall.p = p;
        hall.newhall = hall.gameObject;
        // The hallway prefab spreads three copies of the item prefab.
        var hallprefab = Prefab("hallway");
        var spread = hallprefab.AddComponent<Randomizer>();
        spread.itemToSpread = Prefab("item");
        spread.numItemsToSpawn = 3;
        var bosshall = Prefab("bosshall");
        // Both worlds share one hallway, one boss hall and one boss; each of these arrays holds
        // one entry per world, two here.
        hall.worldhalls = new[] { hallprefab, hallprefab };
        hall.worldbosshalls = new[] { bosshall, bosshall };
        hall.worldbosses = new[] { boss, boss };
        hall.worldsongs = Many(2, i => new AudioClip());
        hall.worldfightsongs = Many(2, i => new AudioClip());
        hall.worlddist = new[] { 114.69f, 114.69f };
        hall.worldstartdist = new[] { 114.69f, 114.69f };

        var musicobject = Make("music");
        music = p.music = musicobject.AddComponent<MusicManager>();
        music.p = p;
        music.hall = hall;
        // Nine songs, with only song0 active; each adds two AudioSources to the music object,
        // eighteen in all.
        music.songs = Many(9, i => new Song
        {
            name = "song" + i, active = i == 0, maxlocation = 100,
            song = musicobject.AddComponent<AudioSource>(), fightsong = musicobject.AddComponent<AudioSource>()
        });
        // Three sounds looked up by name, each at volume and pitch 1 with a range of 0.8 to 1.2.
        audio = p.audiomanager = Make("audiomanager").AddComponent<AudioManager>();
        audio.sounds = new[] { "shoot", "GUNtodeath", "runtodie" }
            .Select(n => new Sound { name = n, clip = new AudioClip(), volume = 1, pitch = 1, min = 0.8f, max = 1.2f })
            .ToArray();
    }

    PlayerController MakePlayer(int i, PreLoader p, Transform views)
    {
        // Player 0's Dmanager is made first, so it updates before the player's own respawn.
        var dgo = i == 0 ? Make("Dmanager") : null;
        // The player starts at its spawn position, on PlayerLayer, which playerMask and
        // damagelayers select.
        var go = Make("player" + i, null, p.ogpos[i]);
        go.tag = "player";
        go.layer = PlayerLayer;
        go.AddComponent<SphereCollider>().radius = 1;
        var player = go.AddComponent<PlayerController>();
        player.rb = go.AddComponent<Rigidbody>();
        // Rotation is frozen so that collisions don't spin the body; PlayerController turns it
        // itself.
        player.rb.freezeRotation = true;
        player.pI = go.AddComponent<PlayerInput>();
        player.hitsound = go.AddComponent<AudioSource>();
        player.health = 100;
        player.speed = 10;
        player.id = "player";
        player.fixedDir = Vector3.up;
        // The ground check sits 1 below the centre, at the bottom of the radius 1 collider, and
        // probes 0.4 around that point.
        player.groundDistance = 0.4f;
        player.groundCheck = Make("groundcheck", go.transform, new Vector3(0, -1, 0)).transform;
        player.aim = Make("aiminfront", go.transform, new Vector3(0, 0.7f, 0)).transform;
        player.arms = Many(3, k => Make("arm" + k, go.transform, new Vector3(k - 1, 0.5f, 0.5f)).transform);
        var particle = Make("particle", go.transform);
        player.particle = particle.AddComponent<ParticleSystem>();
        particle.AddComponent<ParticleSystemRenderer>().material = new Material();

        // The camera is a child 0.8 above the centre, so it follows the player; MouseLook reads
        // the same PlayerInput as the body.
        player.cam = Make("Main Camera", go.transform, new Vector3(0, 0.8f, 0));
        player.maincam = player.cam.AddComponent<Camera>();
        player.cam.AddComponent<wherewelooking>();
        var look = player.cam.AddComponent<MouseLook>();
        look.input = player.pI;
        look.player = player;
        Make("hand", player.cam.transform);
        var hud = Make("hud", player.cam.transform);
        Make("crosshair", hud.transform);
        var console = Make("console", hud.transform).AddComponent<TextMeshProUGUI>();
        // Only player 0 gets a view plane and a Dmanager. Later players add null to p.particles,
        // so an index into that list still matches the player number.
        if (i > 0)
        {
            p.particles.Add(null);
            return player;
        }

        var plane = Make("view", views);
        player.visplane = plane.AddComponent<MeshRenderer>();
        player.visplane.material = new Material();
        var planeparticles = Make("particles", plane.transform);
        p.particles.Add(planeparticles.AddComponent<ParticleSystem>());
        planeparticles.AddComponent<ParticleSystemRenderer>().material = new Material();

        // The object is moved under player 0 only now, so the Dmanager follows the player even
        // though it was made before it.
        dgo.transform.SetParent(go.transform);
        var d = player.d = dgo.AddComponent<Dmanager>();
        d.p = p;
        d.playerscript = player;
        d.console = console;
        d.counter = Make("counter", dgo.transform).AddComponent<TextMeshProUGUI>();
        d.combogo = Make("combo", dgo.transform).transform;
        d.combotxt = Make("combotxt", dgo.transform).transform;
        d.particulates = Make("particulates", dgo.transform).AddComponent<ParticleSystem>();
        d.particlematerial = new Material();
        d.speaker = dgo.AddComponent<AudioSource>();
        d.sounds = Many(4, k => new AudioClip());
        d.conditions = new[] { "hit", "talk to" };
        d.targets = new[] { "speedrunner", "lostchild", "sightling", "hutperson" };
        // One previous position per spawn position, which is one per player.
        d.prevpositions = new Vector3[p.ogpos.Length];
        return player;
    }
}
