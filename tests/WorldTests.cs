/*
 * Builds bosses, creatures and props from scratch with static factories. Each factory makes an
 * inactive object, adds colliders, rigidbodies, audio sources and child parts, fills the
 * component's fields and only then activates it. Tests step frames and read the results from those
 * components, the player's d object and the preloader's event flags, lists and start positions.
 * The boss factory also registers the boss with the preloader and the hall, so its death can reset
 * the world. The authority factory seeds its list with one sightling whose rage comes from the
 * test.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Video;
using Xunit;

public class WorldTests
{
    /// <summary>
    /// Makes n children of the given object, one unit apart along x, wherever a component needs an
    /// array of transforms.
    /// </summary>
    static Transform[] Parts(int n, GameObject on) => Enumerable.Range(0, n).Select(i => GameScene.Make("part", on.transform, Vector3.right * i).transform).ToArray();

    /// <summary>
    /// Builds the boss with a claw child holding a kinematic rigidbody and a DMultiplier. Both sit
    /// on layer 8, and the lizard prefab gets a head with an LChildController so the boss has
    /// children to launch. Before activation it registers itself as the preloader's boss and fills
    /// both of the hall's worldbosses slots.
    /// </summary>
    static LostInnocence Boss(GameScene scene)
    {
        var go = Scene.Make("lostinnocence");
        var claw = GameScene.Make("claw", go.transform, new Vector3(0, 4, 3));
        go.layer = claw.layer = 8;
        go.AddComponent<SphereCollider>().radius = 3;
        claw.AddComponent<SphereCollider>();
        claw.AddComponent<Rigidbody>().isKinematic = true;
        claw.AddComponent<DMultiplier>();
        var li = go.AddComponent<LostInnocence>();
        (li.p, li.health, li.bossdeath, li.mat, li.hell) = (scene.preloader, 100, new VideoClip(0.4), new Material(), new Material());
        (li.rb, li.walksound, li.hitsound) = (go.AddComponent<Rigidbody>(), go.AddComponent<AudioSource>(), go.AddComponent<AudioSource>());
        li.rb.freezeRotation = true;
        (li.arm, li.ogarmPos, li.legs, li.body) = (new[] { claw.transform, Parts(1, go)[0] }, new Vector3[1], Parts(4, go), Parts(2, go));
        li.Lizard = Engine.Prefab("lizard");
        var head = GameScene.Make("head", GameScene.Make("body", li.Lizard.transform).transform);
        head.AddComponent<SphereCollider>().radius = 0.5f;
        var child = head.AddComponent<LChildController>();
        (child.health, child.rb, child.facemat) = (10, head.AddComponent<Rigidbody>(), head.AddComponent<MeshRenderer>());
        child.facemat.material = new Material();
        scene.preloader.boss = li;
        scene.hall.worldbosses = new Boss[] { li, li };
        go.SetActive(true);
        return li;
    }

    [Fact]
    public void Boss_LungesClawsLaunchesChildrenDiesAndResetsToWorldOne()
    {
        var scene = GameScene.Load(1);
        var (p, player) = (scene.preloader, scene.players[0]);
        var li = Boss(scene);
        var errors = Scene.Errors();
        // Event 4 is raised before the first frame, and the boss's death is later expected to
        // clear it.
        p.events[4] = true;
        Engine.Frame(1);
        player.transform.position = li.transform.position + new Vector3(-30, 1, 0);
        // At 0.02 s frames the attack buffer stays even, so no child would be launched.
        Time.timeScale = 0.5f;
        Engine.Frame(100);
        // After 100 frames the boss targets the player's aim transform, but the claw is still over
        // 40 away from it.
        Assert.Same(player.aim, li.target);
        Assert.True(Vector3.Distance(li.arm[0].position, player.aim.position) > 40);

        Engine.Frame(100);
        // After 100 more frames the claw's multiplier is 20 and the claw sits on the player's
        // position.
        Assert.Equal(20, li.clawdamage.dmultiplier);
        // The claw takes 20, and the children launched at the player hit it too.
        Assert.True(player.health < 80);
        Assert.True(Vector3.Distance(li.arm[0].position, player.transform.position) < 0.1f);
        Assert.True(li.children.Count > 1);
        // Every launched child is tagged die33.
        Assert.All(li.children, c => Assert.Equal("die33", c.gameObject.tag));

        Time.timeScale = 1;
        // The player stands 9 to the boss's left facing +x (yaw 90) and walks forward for 40
        // frames. This must lower the boss's health, shown on consoled as current/100.
        player.transform.position = li.transform.position + new Vector3(-9, 0, 0);
        player.transform.eulerAngles = new Vector3(0, 90, 0);
        Scene.Press(player, "move", 0, 1);
        Engine.Frame(40);
        Scene.Press(player, "move", 0, 0);
        Assert.True(li.health < 100);
        Assert.Equal("Lost Innocence: " + li.health + "/100", player.d.consoled);

        li.health = 0;
        Engine.Frame(1);
        // On death the time scale halves and the first FMV player runs at speed 0.3 with its
        // texture on the view plane's _SideTex. The hall's boss state and event 4 are cleared.
        Assert.Equal((0.5f, true, 0.3f), (Time.timeScale, p.fmvplayers[0].isPlaying, p.fmvplayers[0].playbackSpeed));
        Assert.Same(p.fmvtexs[0], player.visplane.material.GetTexture("_SideTex"));
        Assert.False(scene.hall.isboss || p.events[4]);

        Engine.Frame(60);
        // Sixty frames later time is back to 1, and the hall is in world 1 with song 1 swapped to
        // that world's song. The boss is deactivated with health 100, and the player is back at
        // its start position.
        Assert.Equal((1f, 1), (Time.timeScale, scene.hall.world));
        Assert.Same(scene.hall.worldsongs[1], scene.music.songs[1].song.clip);
        Assert.False(li.isactivated);
        Assert.Equal(100, li.health);
        Assert.True(Vector3.Distance(p.ogpos[0], player.transform.position) < 0.1f);
        Assert.Empty(errors.ToString());
    }

    // Needs the reported mend in LostInnocence (Respawn after the loop).
    [Fact]
    public void Boss_DeathResetsTheWorldWithTwoPlayers()
    {
        var scene = GameScene.Load(2);
        var li = Boss(scene);
        scene.preloader.events[4] = true;
        Engine.Frame(1);
        var level = new GameObject("level");
        scene.preloader.curgame.Add(level);
        li.health = 0;
        // With two players, the boss death must still destroy curgame's objects and restore the
        // boss's health within 70 frames.
        Engine.Frame(70);
        Assert.False(level);
        Assert.Equal(100, li.health);
    }

    /// <summary>
    /// Sets a line start 10 right and a slide start 10 left of the authority, two arms and two
    /// spoken lines. It adds the first sightling, 10 to the right at z 20 with the test's rage, to
    /// s before activation.
    /// </summary>
    static authority Authority(float rage, out Sightling first)
    {
        var go = Scene.Make("authority", new Vector3(0, 1, 20));
        var a = go.AddComponent<authority>();
        a.lineStart = GameScene.Make("line", go.transform, new Vector3(10, 0, 0)).transform;
        a.slideStart = GameScene.Make("slide", go.transform, new Vector3(-10, 0, 0)).transform;
        (a.arms, a.armrots, a.shpiel) = (Parts(2, go), new Vector3[2], new[] { "we slide as one", "join the line" });
        a.a = a.b = a.c = 1;
        a.s.Add(first = Sightling(a, new Vector3(10, 0.5f, 20), rage));
        go.SetActive(true);
        return a;
    }

    /// <summary>
    /// Gives the sightling fixedDir up, ground probe settings, a rotation-locked rigidbody, five
    /// face parts with a material on the last, and a particle system.
    /// </summary>
    static Sightling Sightling(authority a, Vector3 at, float rage)
    {
        var go = Scene.Make("sightling", at);
        go.AddComponent<SphereCollider>();
        var s = go.AddComponent<Sightling>();
        (s.a, s.rage, s.health, s.speed, s.fixedDir, s.groundDist, s.groundRadius) = (a, rage, 10, 5, Vector3.up, 0.5f, 0.2f);
        (s.rb, s.hitsound) = (go.AddComponent<Rigidbody>(), go.AddComponent<AudioSource>());
        s.rb.freezeRotation = true;
        s.animparts = Parts(5, GameScene.Make("face", go.transform));
        s.animparts[4].gameObject.AddComponent<MeshRenderer>().material = new Material();
        s.particle = GameScene.Make("particle", go.transform).AddComponent<ParticleSystem>();
        s.particle.gameObject.AddComponent<ParticleSystemRenderer>();
        go.SetActive(true);
        return s;
    }

    [Fact]
    public void Sightlings_CloneSlideInLineSpeakAndEndTheChallengeAt30()
    {
        var scene = GameScene.Load(1);
        var player = scene.players[0];
        var errors = Scene.Errors();
        // The player stands at z 8, twelve from the authority, and presses interact. The authority
        // speaks its first line and switches the music to song 8. The first sightling heads
        // slideline and slides forward, and a second entry ends near the line start.
        player.transform.position = new Vector3(0, 1, 8);
        var a = Authority(0, out var first);
        Scene.Press(player, "interact", 1);
        Engine.Frame(20);
        Assert.Equal("we slide as one", player.d.console.text);
        Assert.Equal(8, scene.music.songint);
        Assert.Same(first, a.slideline[0]);
        Assert.False(first.rb.freezeRotation);
        Assert.True(first.rb.velocity.z > 1);
        Assert.True(Vector3.Distance(a.slideline[1].transform.position, a.lineStart.position) < 3);

        var p = scene.preloader;
        // A race challenge with infinite time is set. Within 30 frames there are 30 sightlings,
        // all in the line, which raises event 4, ends the challenge and returns the player to its
        // start position.
        player.d.SetChallenge("race", p.matcat[5], float.PositiveInfinity, 6, new[] { "slide for 40 seconds" }, new[] { 1 },
            p.maps[3], Color.blue, null, new[] { 4 });
        Engine.Frame(30);
        Assert.Equal((30, 30), (a.s.Count, a.slideline.Count));
        Assert.True(p.events[4] && !player.d.challenge);
        Assert.True(Vector3.Distance(p.ogpos[0], player.transform.position) < 0.1f);
        // Walking back near the authority afterward neither adds combo nor sends the player back
        // again.
        var combo = player.d.totalcombo;
        player.transform.position = new Vector3(0, 1, 8);
        Engine.Frame(10);
        Assert.Equal(combo, player.d.totalcombo);
        Assert.True(Vector3.Distance(p.ogpos[0], player.transform.position) > 5);
        Assert.Empty(errors.ToString());
    }

    /// <summary>
    /// Rage picks the first sightling's move. At 30 it joins the line and stands still; at 75 it
    /// heads +z toward the other sightling 15 ahead. At 150 and 10 away it heads -x to the
    /// authority, and at 4 away it stops, its rage drops to 100 and the arms turn.
    /// </summary>
    [Theory]
    [InlineData(30, 10, 0, 0, true, 30)]
    [InlineData(75, 10, 0, 1, false, 75)]
    [InlineData(150, 10, -1, 0, false, 150)]
    [InlineData(150, 4, 0, 0, false, 100)]
    public void Sightling_RageSendsItToTheLineToOthersOrBackToTheAuthority(float rage, float x, float dx, float dz, bool inLine, float after)
    {
        GameScene.Load(1);
        var a = Authority(rage, out var first);
        first.transform.position = new Vector3(x, 0.5f, 20);
        Sightling(a, new Vector3(x, 0.5f, 35), 75);
        Engine.Frame(2);
        Assert.True(Vector3.Distance(new Vector3(dx, 0, dz), first.velocity) < 0.1f);
        Assert.Equal(inLine, a.slideline.Contains(first));
        Assert.Equal(after, first.rage);
        Assert.Equal(after < rage, a.armrots[0] != Vector3.zero);
    }

    [Fact]
    public void Sightling_PassesOverATargetInTheSlideLine()
    {
        GameScene.Load(1);
        var a = Authority(75, out _);
        var chaser = Sightling(a, new Vector3(10, 0.5f, 80), 75);
        var queued = Sightling(a, new Vector3(10, 0.5f, 88), 75);
        var other = Sightling(a, new Vector3(30, 0.5f, 80), 75);
        Engine.Frame(1);
        (a.slideline, a.slidebuffer) = (new List<Sightling> { queued }, 50);
        Engine.Frame(2);
        Assert.Same(other.transform, chaser.target);
        Assert.True(Vector3.Distance(Vector3.right, chaser.velocity) < 0.1f);
    }

    static chillman Chillman(PreLoader p, Vector3 at)
    {
        var go = Scene.Make("chillman", at);
        go.AddComponent<SphereCollider>().radius = 0.5f;
        var c = go.AddComponent<chillman>();
        (c.p, c.health, c.defense, c.glasses) = (p, 6, 2, GameScene.Make("glasses", go.transform));
        (c.rb, c.hitsound) = (go.AddComponent<Rigidbody>(), go.AddComponent<AudioSource>());
        c.rb.freezeRotation = true;
        go.SetActive(true);
        return c;
    }

    static charmjar Jar(PlayerController player, Vector3 at)
    {
        var go = Scene.Make("jar", at);
        go.AddComponent<SphereCollider>().radius = 0.5f;
        var jar = go.AddComponent<charmjar>();
        (jar.playerscript, jar.jarparts, jar.charmspawner) = (player, Engine.Prefab("jarparts"), Engine.Prefab("charmspawner"));
        (jar.rb, jar.hitsound) = (go.AddComponent<Rigidbody>(), go.AddComponent<AudioSource>());
        go.SetActive(true);
        return jar;
    }

    /// <summary>
    /// Prefab clones are found by name among untagged objects.
    /// </summary>
    static int Count(string name) => GameObject.FindGameObjectsWithTag("Untagged").Count(g => g.name == name);

    [Fact]
    public void CreaturesAndProps_JarBreaksPropIsTakenChillmanStartsTheWaveAndDrops()
    {
        var scene = GameScene.Load(1);
        var (p, player) = (scene.preloader, scene.players[0]);
        var errors = Scene.Errors();
        var jar = Jar(player, new Vector3(0, 1, 3));
        // The jar rolls toward the player at -4 on z while the player walks forward. It breaks
        // into one jarparts clone.
        jar.rb.velocity = new Vector3(0, 0, -4);
        var prop = Scene.Make("prop", new Vector3(0, 1, 8));
        prop.AddComponent<SphereCollider>().radius = 0.5f;
        prop.AddComponent<collectibleprop>();
        prop.SetActive(true);
        var chill = Chillman(p, new Vector3(0, 1, 14));
        Scene.Press(player, "move", 0, 1);
        Engine.Frame(30);
        Assert.False(jar);
        Assert.Equal(1, Count("jarparts(Clone)"));
        Engine.Frame(90);
        // Further on, the prop is taken and chillman is gone, leaving three being0 clones. A wave
        // challenge starts with two beings in curwave and two conditions.
        Assert.False(prop || chill);
        Assert.Equal(3, Count("being0(Clone)"));
        Assert.Equal("wave", player.d.challengetype);
        Assert.Equal(new[] { "reach combo 5", "reflect lost child into GUN" }, player.d.conditionlist);
        Assert.Equal(new[] { "being0(Clone)", "being0(Clone)" }, player.d.curwave.Select(b => b.name));
        Assert.Contains("reflect lost child into GUN: 1", player.d.console.text);
        // SetCombo with a condition's name removes that condition from conditionlist.
        player.d.SetCombo("reflect lost child into GUN");
        Assert.Equal(new[] { "reach combo 5" }, player.d.conditionlist);
        Assert.Empty(errors.ToString());
    }

    /// <summary>
    /// Events 1 and 2 pick chillman's lines: neither gives three lines, event 1 alone gives six,
    /// and both give four. He joins player zero's party only while event 1 is unset.
    /// </summary>
    [Theory]
    [InlineData(false, false, 3, "hit\n  me\n     so good")]
    [InlineData(true, false, 6, "can you see more?")]
    [InlineData(true, true, 4, "you think anything \n would ever mend that wound?")]
    public void Chillman_TalksByStoryStage(bool event1, bool event2, int lines, string last)
    {
        var scene = GameScene.Load(1);
        var (p, player) = (scene.preloader, scene.players[0]);
        (p.events[1], p.events[2]) = (event1, event2);
        var chill = Chillman(p, new Vector3(0, 1, 3));
        Scene.Press(player, "interact", 1);
        Engine.Frame(1);
        Assert.Equal(lines, player.textqueue.Count);
        Assert.Equal(last, player.textqueue.Last());
        Assert.Equal(!event1, p.parties[0].Contains(chill.transform));
    }

    [Fact]
    public void Stake_TalksOnlyOnceEventTwoIsSetAndStartsTheRace()
    {
        var scene = GameScene.Load(1);
        var (p, player) = (scene.preloader, scene.players[0]);
        var go = Scene.Make("stake", new Vector3(0, 5, 3));
        var stake = go.AddComponent<stake>();
        (stake.p, stake.y, stake.babyhead) = (p, 1, GameScene.Make("babyhead", go.transform));
        stake.babyhead.SetActive(false);
        go.SetActive(true);
        // At start the stake moves down to its y of 1.
        Assert.Equal(1, go.transform.position.y);
        Scene.Press(player, "interact", 1);
        Engine.Frame(1);
        Assert.False(stake.babyhead.activeSelf || player.d.challenge);
        Assert.Empty(player.textqueue);

        // Only after event 2 is set does interact show the baby head and queue one line. It also
        // starts a race with two conditions and lifts the player to y 2001.
        p.events[2] = true;
        Engine.Frame(1);
        Assert.True(stake.babyhead.activeSelf);
        Assert.Single(player.textqueue);
        Assert.Equal("race", player.d.challengetype);
        Assert.Equal(new[] { "kill GUN", "slide for 40 seconds" }, player.d.conditionlist);
        Assert.Equal(2001f, player.transform.position.y, 3);
    }

    [Fact]
    public void Charmjar_LeavesACharmSpawnerOnlyOnTheHighRoll()
    {
        var scene = GameScene.Load(1);
        // All twenty jars break in one frame with zero health. The charm spawner is a random drop,
        // so some of them but not all must leave one.
        for (int i = 0; i < 20; i++) Jar(scene.players[0], new Vector3(i * 3, 1, 20)).health = 0;
        Engine.Frame(1);
        Assert.Equal(20, Count("jarparts(Clone)"));
        Assert.InRange(Count("charmspawner(Clone)"), 1, 19);
    }
}
