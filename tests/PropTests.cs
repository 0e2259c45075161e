/*
 * Tests level props and helper components by building them by hand. Each helper creates an
 * inactive object and attaches a component; the test sets fields, and Wake activates it so its
 * start-up code sees the finished setup. Frames are stepped with Engine.Frame. Results are read
 * from transforms, rigidbodies, materials, audio sources and the preloader's curgame list of
 * spawned objects. The scene loader supplies the players, music, audio and preloader that many
 * props read. Tests that end by checking errors require that nothing was written to the error
 * stream after Scene.Errors.
 */
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PropTests
{
    static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);
    /// <summary>
    /// Vectors are compared by distance within a tolerance, 0.01 by default, because exact float
    /// equality would fail on rounding.
    /// </summary>
    static bool Near(Vector3 a, Vector3 b, float d = 0.01f) => Vector3.Distance(a, b) < d;
    /// <summary>
    /// Add builds on Scene.Make, so the object starts inactive and the component's start-up code
    /// runs only when Wake activates it.
    /// </summary>
    static T Add<T>(string name, Vector3 at = default) where T : Component => Scene.Make(name, at).AddComponent<T>();
    static void Wake(params Component[] parts) { foreach (var c in parts) c.gameObject.SetActive(true); }

    [Fact]
    public void Gravity_OriginsPullBeingsAndZonesFixTheirDirection()
    {
        var player = GameScene.Load(1).players[0];
        var g = Add<Gravity>("planet", V(20, 1, 0));
        g.filter = g.gameObject.AddComponent<MeshFilter>();
        var ring = new[] { Vector3.left, Vector3.right, Vector3.forward, -Vector3.forward };
        // The mesh holds a ring of four unit points plus the same ring moved 60 to the left. The
        // assertions find one origin at the planet's position (20,1,0) and another at (-40,1,0),
        // 60 to its left.
        g.filter.sharedMesh = new Mesh { vertices = ring.Concat(ring.Select(v => v + V(-60, 0, 0))).ToArray() };
        (g.frequency, g.dradius, g.multiplier) = (4, 30, 1);
        Wake(g);
        Engine.Frame(3);
        Assert.True(Near(V(20, 1, 0), player.origins.Single()));
        Assert.True(Near(V(-2.01f, 1, 0).normalized, player.downdirection));

        // At (-20,1,0) the player is 20 from the left origin and 40 from the planet. Only the
        // origin within dradius 30 is kept.
        player.transform.position = V(-20, 1, 0);
        Engine.Frame(2);
        Assert.True(Near(V(-40, 1, 0), player.origins.Single()));
        Assert.True(Near(V(6, 1, 0).normalized, player.downdirection));

        // At (0,1,40) the player is about 44.7 from the planet and 56.6 from the other origin,
        // both beyond 30. The list empties and down direction falls back to up.
        player.transform.position = V(0, 1, 40);
        Engine.Frame(2);
        Assert.Empty(player.origins);
        Assert.True(Near(Vector3.up, player.downdirection));

        // This zone has fixedDirection and localdir set, so fixedDir is turned by the zone's
        // rotation. Up rotated 90 degrees about z is left, which becomes the player's down
        // direction inside the 5-unit radius.
        var zone = Add<Gravity>("zone", V(0, 1, 40));
        zone.transform.rotation = Quaternion.Euler(0, 0, 90);
        (zone.fixedDirection, zone.localdir, zone.fixedDir, zone.dradius) = (true, true, Vector3.up, 5);
        Wake(zone);
        Engine.Frame(2);
        Assert.True(Near(Vector3.left, player.downdirection));
    }

    [Fact]
    public void MusicAndSounds_AreaSongFightOrCalmAndNamedSounds()
    {
        var scene = GameScene.Load(1);
        var errors = Scene.Errors();
        var (m, player) = (scene.music, scene.players[0]);
        Engine.Frame(60);
        // After 60 frames every calm and fight track is playing, even song 0's calm track at
        // volume 0. Songs are mixed by volume, not by starting and stopping them.
        Assert.All(m.songs, s => Assert.True(s.song.isPlaying && s.fightsong.isPlaying));
        Assert.Equal(0f, m.songs[0].song.volume, 1);
        // Song 3's fight track is removed, so the run must cope with a missing fight track without
        // logging an error.
        m.songs[3].fightsong = null;

        // Chasing at x 150 brings area 1's calm track to full and drops area 0's fight track to
        // zero.
        player.statechase = true;
        player.transform.position = V(150, 1, 0);
        Engine.Frame(60);
        Assert.Equal(1f, m.songs[1].song.volume, 1);
        Assert.Equal(0f, m.songs[0].fightsong.volume, 1);

        // Play finds sounds by name, and the first entry is the one named shoot. Without
        // randomizepitch its pitch stays 1; with it, the pitch is drawn between 0.8 and 1.2.
        var shoot = scene.audio.sounds[0];
        scene.audio.Play("shoot");
        Assert.True(shoot.source.isPlaying && shoot.source.pitch == 1);
        shoot.randomizepitch = true;
        scene.audio.Play("shoot");
        Assert.InRange(shoot.source.pitch, 0.8f, 1.2f);
        Assert.NotEqual(1f, shoot.source.pitch);

        // An area song with no fight track crossfades its calm track alone.
        m.songs[1].fightsong = null;
        (m.overRide, m.songint, player.statechase) = (true, 1, false);
        Engine.Frame(60);
        Assert.Equal(0f, m.songs[1].song.volume, 1);
        Assert.Empty(errors.ToString());
    }

    [Fact]
    public void Music_OverrideHoldsItsSongAndAFadedSongComesBackInASecond()
    {
        var scene = GameScene.Load(1);
        var (m, player) = (scene.music, scene.players[0]);
        Engine.Frame(60);
        (m.overRide, m.songint) = (true, 2);
        player.transform.position = V(150, 1, 0);
        Engine.Frame(60);
        Assert.Equal(2, m.songint);
        Assert.Equal(1f, m.songs[2].fightsong.volume, 1);
        Assert.Equal(0f, m.songs[0].fightsong.volume, 1);

        (m.overRide, player.statechase) = (false, true);
        player.transform.position = V(0, 1, 0);
        Engine.Frame(60);
        Assert.Equal(0, m.songint);
        Assert.Equal(1f, m.songs[0].song.volume, 1);
        Assert.Equal(0f, m.songs[2].fightsong.volume, 1);
    }

    [Fact]
    public void Spawners_SpreadEnemiesAndTrackThemInCurgame()
    {
        var p = GameScene.Load(1).preloader;
        var enemy = Engine.Prefab("enemy");
        // The spawner's enemy is expected first in curgame, at the spawner's position (0,1,50) and
        // turned to Euler (270,0,0).
        var spawner = Add<EnemySpawner>("spawner", V(0, 1, 50));
        spawner.itemsToPickFrom = new[] { enemy };
        // around spreads two enemies when it starts. Although the object sits at y 14, both land
        // at height 1 within 10 units of the origin on x.
        var around = Add<Randomizer>("around", V(0, 14, 0));
        (around.itemToSpread, around.numItemsToSpawn, around.callonstart) = (enemy, 2, true);
        // The single vertex sits at onmesh's origin with an up normal. A normalweight of 2 places
        // its enemy at (100,2,0), two units along that normal.
        var onmesh = Add<Randomizer>("onmesh", V(100, 0, 0));
        onmesh.filter = onmesh.gameObject.AddComponent<MeshFilter>();
        onmesh.filter.sharedMesh = new Mesh { vertices = new[] { Vector3.zero }, normals = new[] { Vector3.up } };
        (onmesh.itemToSpread, onmesh.numItemsToSpawn, onmesh.alongmesh, onmesh.normalweight) = (enemy, 1, true, 2);
        // The expected total reads detach's numItemsToSpawn back after the run, adding to the four
        // from the other spawners.
        var det = Add<detach>("detach", V(0, 1, -50));
        (det.itemsToSpread, det.max) = (new[] { enemy }, 5);
        var stay = Add<staydown>("staydown", V(0, 9, 0));
        (stay.itemsToSpread, stay.numItemsToSpawn, stay.y) = (new[] { enemy }, 1, 2);
        Wake(spawner, around, onmesh, det, stay);
        // onmesh's spread is triggered by an explicit call.
        onmesh.SpreadItems();

        // Distinct keeps an object listed twice in curgame from being counted twice. The order is
        // the spawner's enemy first, then around's two, with onmesh's enemy last.
        var spawned = p.curgame.Distinct().Select(e => e.transform).ToList();
        Assert.Equal(4 + det.numItemsToSpawn, spawned.Count);
        Assert.True(Near(V(0, 1, 50), spawned[0].position) && Near(V(270, 0, 0), spawned[0].eulerAngles));
        Assert.All(spawned.Skip(1).Take(2), e => Assert.True(e.position.y == 1 && Mathf.Abs(e.position.x) <= 10));
        Assert.True(Near(V(100, 2, 0), spawned.Last().position));
        Assert.Equal(2f, stay.transform.position.y);
    }

    /// <summary>
    /// With one player, a curgame object at x 299 stays on and one at x 301 is switched off. At 301
    /// it stays on if a second player is loaded or if it is tagged active. Moving it to the origin
    /// turns it back on the next frame.
    /// </summary>
    [Theory]
    [InlineData(299, 1, "", true)]
    [InlineData(301, 1, "", false)]
    [InlineData(301, 2, "", true)]
    [InlineData(301, 1, "active", true)]
    public void Spawners_FarObjectsSwitchOffByDistance(float x, int players, string tag, bool on)
    {
        var scene = GameScene.Load(players);
        var thing = GameScene.Make("thing", null, V(x, 1, 0));
        thing.tag = tag;
        scene.preloader.curgame.Add(thing);
        Engine.Frame(1);
        Assert.Equal(on, thing.activeSelf);
        thing.transform.position = Vector3.zero;
        Engine.Frame(1);
        Assert.True(thing.activeSelf);
    }

    [Fact]
    public void Projectiles_FanAimPushBlastAndDecay()
    {
        var p = GameScene.Load(1).preloader;
        // count 3 turns the shot into three objects tagged shot. Speed 100 shows up as a velocity
        // of magnitude 2 along each shot's own forward, so the original heads +x at the target 20
        // to its right.
        var pr = Add<Projectile>("shot", V(50, 5, 0));
        pr.gameObject.tag = "shot";
        pr.rb = pr.gameObject.AddComponent<Rigidbody>();
        (pr.target, pr.count, pr.speed, pr.decay) = (GameScene.Make("target", null, V(70, 5, 0)).transform, 3, 100, 20);
        Wake(pr);
        Engine.Frame(3);
        Assert.Equal(3, GameObject.FindGameObjectsWithTag("shot").Length);
        Assert.True(Near(V(2, 0, 0), pr.rb.velocity));
        Assert.All(GameObject.FindGameObjectsWithTag("shot"), s => Assert.True(Near(s.transform.forward * 2, s.GetComponent<Rigidbody>().velocity)));
        // decay 20 has removed every shot within the next 20 frames.
        Engine.Frame(20);
        Assert.Empty(GameObject.FindGameObjectsWithTag("shot"));

        // selfstart fires once more; lookclosest turns to the nearest enemy.
        var (again, closest) = (Add<Projectile>("again", V(50, 5, 0)), Add<Projectile>("closest", V(50, 5, 20)));
        foreach (var shot in new[] { again, closest })
            (shot.rb, shot.target, shot.speed, shot.decay) = (shot.gameObject.AddComponent<Rigidbody>(), pr.target, 100, 100);
        (again.selfstart, closest.lookclosest, closest.speed) = (true, true, 0);
        GameScene.Make("enemy", null, V(50, 5, 22)).tag = "enemy";
        Wake(again, closest);
        Engine.Frame(10);
        Assert.True(Near(V(4, 0, 0), again.rb.velocity));
        Assert.True(Near(Vector3.forward, closest.transform.forward));

        // The crate sits 1.5 right of where the bullet starts. The blast, with expForce 100 and
        // radius 5, must push it toward positive x.
        var crate = Add<SphereCollider>("crate", V(-48.5f, 0.5f, 0)).gameObject.AddComponent<Rigidbody>();
        Wake(crate);
        var bullet = Object.Instantiate(p.lightbullet, V(-50, 2, 0), Quaternion.identity);
        (bullet.target, bullet.speed, bullet.wait, bullet.exp, bullet.expForce, bullet.radius) =
            (GameScene.Make("below", null, V(-50, -5, 0)).transform, 500, 100, Engine.Prefab("blast"), 100, 5);
        // During its wait the bullet holds still and turns to face down toward the target below.
        // It then drops faster than 5 with its sound playing and is destroyed within the next 20
        // frames.
        Engine.Frame(4);
        Assert.True(bullet.rb.velocity == Vector3.zero && Near(Vector3.down, bullet.transform.forward));
        Engine.Frame(4);
        Assert.True(bullet.rb.velocity.y < -5 && bullet.sound.isPlaying);
        Engine.Frame(20);
        Assert.False(bullet);
        Assert.True(crate.velocity.x > 0.5f);

        // The lighter bullet closes slowly on a target 10 ahead on x, its x velocity between 0.16
        // and 0.38 after three frames. It is gone within 25 more frames.
        var lighter = Object.Instantiate(p.lighterbullet, V(0, 50, 0), Quaternion.identity);
        lighter.target = GameScene.Make("ahead", null, V(10, 50, 0)).transform;
        Engine.Frame(3);
        Assert.InRange(lighter.rb.velocity.x, 0.16f, 0.38f);
        Engine.Frame(25);
        Assert.False(lighter);
    }

    [Fact]
    public void Readouts_FollowHealth()
    {
        var scene = GameScene.Load(1);
        var hp = Add<HealthTxt>("hp");
        (hp.health, hp.player) = (hp.gameObject.AddComponent<TextMeshProUGUI>(), scene.players[0]);
        var bar = Add<GunHealth>("bar");
        bar.defaultc = Add<GunController>("gun");
        var scale = Add<FollowHealth>("scale");
        (scale.being = Add<Being>("being")).health = 80;
        bar.defaultc.health = 40;
        // Wake runs while the being's health is still 80, so FollowHealth keeps 80 as its full
        // value. After the drop to 20, 20/80 gives the 0.25 scale.
        Wake(hp, bar, scale);
        (scale.being.health, scene.players[0].health) = (20, 75);
        Engine.Frame(100);
        Assert.Equal("75", hp.health.text);
        Assert.Equal(0.4f, bar.transform.localScale.z, 3);
        Assert.Equal(0.25f, scale.transform.localScale.z, 2);
        // Gun health of -5 would give -0.05. The bar is expected at exactly 0 instead.
        bar.defaultc.health = -5;
        Engine.Frame(1);
        Assert.Equal(0f, bar.transform.localScale.z);
    }

    [Fact]
    public void AnimatedSurfaces_FramesScrollFlashAndTravel()
    {
        var scene = GameScene.Load(1);
        var fire = Add<imgchanger>("fire");
        (fire.folder, fire.mat, fire.rend) = (1, new Material(), fire.gameObject.AddComponent<MeshRenderer>());
        var belt = Add<MeshRenderer>("belt");
        belt.materials = new[] { new Material(), new Material(), new Material() };
        belt.gameObject.AddComponent<scrolltex>().scrollSpeedY = 2;
        var tread = Add<MeshRenderer>("tread");
        tread.material = new Material();
        tread.gameObject.AddComponent<scrolltread>().playerController = scene.players[0];
        var bird = Add<EldingRin>("bird");
        (bird.anim1, bird.anim2, bird.starttravel) = (Add<Animator>("a1"), Add<Animator>("a2"), true);
        Wake(fire, belt, tread, bird);
        Scene.Press(scene.players[0], "move", 0, 1);
        var seen = Enumerable.Range(0, 15).Select(_ => { Engine.Frame(1); return fire.rend.material.GetTexture("_MainTex"); }).ToList();
        Assert.Equal(scene.preloader.fireimg, seen.Distinct());
        // The belt offset counts all 50 frames so far: 50 × 0.02 s × speed 2 = 2. It keeps
        // scrolling with timeScale at 0, while the tread driven by the player's forward input
        // reads -1/3 on x.
        Time.timeScale = 0;
        Engine.Frame(35);
        Assert.Equal(2f, belt.materials[2].mainTextureOffset.y, 2);
        Assert.Equal(-1 / 3f, tread.material.mainTextureOffset.x, 2);
        Assert.True(bird.anim2.GetBool("starttravel"));

        Time.timeScale = 1;
        var flash = Add<disappear>("flash");
        flash.list = new Texture[] { new Texture2D(1, 1) };
        var img = flash.gameObject.AddComponent<Image>();
        img.material = new Material();
        Wake(flash);
        // disappear puts its first texture on the image's _BaseMap as soon as Appear starts. The
        // image is disabled within 51 frames.
        flash.StartCoroutine(flash.Appear());
        Assert.Same(flash.list[0], img.material.GetTexture("_BaseMap"));
        Engine.Frame(51);
        Assert.False(img.enabled);
    }

    [Fact]
    public void FollowersAndAimers_TrackTheirTargetsAndShake()
    {
        var player = GameScene.Load(1).players[0];
        var aimer = Add<aim>("aimer", V(0, 5, 0));
        // aim turns its up axis toward the mark. From (0,5,0) to (10,5,10) that axis is (1,0,1)
        // normalized.
        aimer.target = GameScene.Make("mark", null, V(10, 5, 10)).transform;
        var front = Add<aiminfront>("front");
        // aiminfront holds 0.7 above the player at rest and moves more than 1 ahead of it on z
        // once the player walks forward.
        front.player = player.transform;
        var lead = Add<MarkerFollower>("lead", V(0, 1, 30));
        var tail = Add<MarkerFollower>("tail");
        tail.markahead = lead;
        var cam = Add<camerashake>("shaker");
        (cam.mag, cam.speed, cam.originalpos) = (0.5f, 2, V(0, 1, 0));
        (cam.rmag, cam.rspeed, cam.originalrot) = (4, 2, V(10, 0, 0));
        Wake(aimer, front, lead, tail, cam);
        Engine.Frame(10);
        Assert.True(Near(V(1, 0, 1).normalized, aimer.transform.up));
        Assert.True(Near(player.transform.position + V(0, 0.7f, 0), front.transform.position));
        // The camera's wherewelooking component keeps fly equal to its forward scaled by 0.02.
        Assert.True(Near(player.cam.transform.forward * 0.02f, player.cam.GetComponent<wherewelooking>().fly, 1e-5f));
        // The shaker follows sine waves of Time.time: local x is sin(2t) × 0.5, and local pitch is
        // 10 plus sin(2t) × 4.
        Assert.Equal(Mathf.Sin(Time.time * 2) * 0.5f, cam.transform.localPosition.x, 4);
        Assert.Equal(Mathf.Sin(Time.time * 2) * 4 + 10, cam.transform.localEulerAngles.x, 2);

        // The tail follows the lead marker. After the lead moves to x 5, thirteen frames bring the
        // tail onto it.
        lead.transform.position = V(5, 1, 30);
        Scene.Press(player, "move", 0, 1);
        Engine.Frame(13);
        Assert.True(Near(lead.transform.position, tail.transform.position));
        Assert.True(front.transform.position.z > player.transform.position.z + 1);

        // With the continuous shake off, ShakeFunc still moves the camera away from originalpos,
        // and it settles back within ten frames.
        cam.mag = 0;
        cam.ShakeFunc(0.1f, 1);
        Assert.False(Near(cam.originalpos, cam.transform.localPosition));
        Engine.Frame(10);
        Assert.True(Near(cam.originalpos, cam.transform.localPosition));
    }

    [Fact]
    public void PlacementHelpers_TurnDetachWakeAndMoveInAMovebitchTrigger()
    {
        var scene = GameScene.Load(1);
        var errors = Scene.Errors();
        var (r1, r2) = (Add<randomizerotation>("rock1"), Add<randomizerotation>("rock2"));
        r1.offset = r2.offset = V(5, 3, 0);
        Wake(r1, r2);
        // Each rock's Euler angles come out as the offset's x, a random y, and the offset's y
        // moved into z. The two rocks get different yaw.
        Assert.True(Near(V(5, r1.transform.eulerAngles.y, 3), r1.transform.eulerAngles));
        Assert.NotEqual(r1.transform.eulerAngles.y, r2.transform.eulerAngles.y);

        var group = GameScene.Make("group").transform;
        // removeparent detaches only near the player: the one at x 40 leaves the group, the one at
        // x 100 stays in it.
        var (near, far) = (Add<removeparent>("near", V(40, 0, 0)), Add<removeparent>("far", V(100, 0, 0)));
        near.player = far.player = scene.players[0].transform;
        near.transform.SetParent(group);
        far.transform.SetParent(group);
        Wake(near, far);
        Assert.True(near.transform.parent == null && far.transform.parent == group);

        var bodies = Add<wakeup>("bodies");
        GameScene.Make("mesh", bodies.transform);
        GameScene.Make("body", bodies.transform).AddComponent<Rigidbody>().gameObject.SetActive(false);
        // wakeup is woken over an inactive child with a rigidbody; the error check at the end
        // covers it.
        Wake(bodies);

        // A trigger tagged movebitch with radius 3 surrounds the mover's start at (50,5,0). The
        // kinematic mover with scrolldirection 2 ends at y 3 after 50 frames.
        var zone = Add<SphereCollider>("zone", V(50, 5, 0));
        (zone.gameObject.tag, zone.isTrigger, zone.radius) = ("movebitch", true, 3);
        var mover = Add<movebitchote>("mover", V(50, 5, 0));
        (mover.scrolldirection, mover.gameObject.AddComponent<Rigidbody>().isKinematic) = (2, true);
        mover.gameObject.AddComponent<SphereCollider>();
        Wake(zone, mover);
        Engine.Frame(50);
        Assert.Equal(3f, mover.transform.position.y, 1);
        Assert.Empty(errors.ToString());
    }

    [Theory]
    [InlineData(2, 1, "Selected values:\n2 - 1")]
    [InlineData(0, -1, "Error: Please make a selection")]
    public void Dropdown_ShowsTheSelectedValuesOrTheError(int without, int with, string shown)
    {
        GameScene.Load(1);
        var sample = Add<DropdownSample>("dropdowns");
        var (text, a, b) = (sample.gameObject.AddComponent<TextMeshProUGUI>(), Add<TMP_Dropdown>("a"), Add<TMP_Dropdown>("b"));
        (a.value, b.value) = (without, with);
        // The sample's fields are private, so reflection fills them by name before Wake. A renamed
        // field would make GetField return null and SetValue throw.
        foreach (var (field, value) in new (string, object)[] { ("text", text), ("dropdownWithoutPlaceholder", a), ("dropdownWithPlaceholder", b) })
            typeof(DropdownSample).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(sample, value);
        Wake(sample);
        // Values 2 and 1 print as the selected pair. A value of -1 on the placeholder dropdown
        // prints the error.
        sample.OnButtonClick();
        Assert.Equal(shown, text.text);
    }
}
