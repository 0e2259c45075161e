/*
 * Builds the runner, gun and lost child by hand out of named child objects, colliders,
 * rigidbodies, audio sources and renderers. It then loads a GameScene, steps it with Engine.Frame
 * and checks chasing, attacks, falls, deaths, damage from hits, targeting and party behaviour.
 * Each builder wires the controller's fields through Body and Part and activates the object only
 * once every field is set. Shared helpers put one Path of Healing condition in place, run a
 * knock-over-and-recover check, and compare directions within a fixed tolerance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CreatureTests
{
    static GameObject Part(GameObject parent, string name, Vector3 at = default) =>
        GameScene.Make(name, parent.transform, at);

    static AudioSource Audio(GameObject go) => go.AddComponent<AudioSource>();

    // An upright body resting on the ground, awake while a player is within its range.
    static (T, Rigidbody, Transform) Body<T>(GameObject go, string id, float health, float radius) where T : Being
    {
        go.AddComponent<SphereCollider>().radius = radius;
        var b = go.AddComponent<T>();
        (b.id, b.health, b.range, b.fixedDir) = (id, health, 1000, Vector3.up);
        var rb = go.AddComponent<Rigidbody>();
        // A frozen rotation is the upright state; the tests clear it to knock a body over and read
        // it back to see it stand.
        rb.freezeRotation = true;
        return (b, rb, Part(go, "groundcheck", Vector3.down).transform);
    }

    static RunnerControler Runner(Vector3 at, GameObject player)
    {
        var go = Scene.Make("runner", at);
        var (r, rb, check) = Body<RunnerControler>(go, "speedrunner", 50, 1);
        (r.rb, r.hitsound, r.deathsound, r.footstep) = (rb, Audio(go), Audio(go), Audio(go));
        (r.anim, r.runspeed, r.groundCheck, r.groundDistance) = (go.AddComponent<Animator>(), 200, check, 0.4f);
        // Only the ground layer's bit is set, so nothing else counts as ground under the check.
        r.groundMask = 1 << GameScene.GroundLayer;
        r.thrower = Part(go, "thrower", Vector3.up).AddComponent<Thrower>();
        r.thrower.run = r;
        var larm = Part(go, "larm", new Vector3(-1.2f, 0.5f, 0)).AddComponent<Larm>();
        var rarm = Part(go, "rarm", new Vector3(1.2f, 0.5f, 0)).AddComponent<Rarm>();
        (larm.run, rarm.run, r.arms) = (r, r, new[] { larm.transform, rarm.transform });
        var head = Part(go, "head", Vector3.up);
        var look = head.AddComponent<LookAt>();
        (look.runner, look.rb, look.target) = (r, head.AddComponent<Rigidbody>(), player);
        go.SetActive(true);
        return r;
    }

    static GunController Gun(Vector3 at, float speed)
    {
        var go = Scene.Make("GUN", at);
        var (g, rb, check) = Body<GunController>(go, "GUN", 100, 1);
        (g.rb, g.hitsound, g.reload, g.speed, g.defense) = (rb, Audio(go), Audio(go), speed, 1);
        (g.animspeed, g.delay, g.groundCheck, g.groundDistance) = (1, new Vector2(2, 4), check, 0.4f);
        (g.groundMask, g.head, g.mission) = (1 << GameScene.GroundLayer, Part(go, "head", Vector3.up).transform, Part(go, "mission"));
        g.mission.SetActive(false);
        // Eight feet, all one unit down; the gun test watches foot 3's local angles change as it
        // walks.
        g.feet = Enumerable.Range(0, 8).Select(i => Part(go, "foot" + i, Vector3.down).transform).ToArray();
        g.rend = go.AddComponent<MeshRenderer>();
        g.rend.material = new Material();
        g.arm = Part(go, "arm", Vector3.up / 2).transform;
        // The muzzle hangs under the arm, so turning the arm turns where firerate shoots from.
        g.firerate = Part(g.arm.gameObject, "muzzle", Vector3.forward).AddComponent<firerate>();
        g.firerate.gun = g;
        // Found by name in the gun test, whose localScale.z must read 0 once the gun dies.
        Part(go, "healthbar", Vector3.up * 2).AddComponent<GunHealth>().defaultc = g;
        go.SetActive(true);
        return g;
    }

    // The controller sits two levels under a Being that takes its health when it dies.
    static LChildController LostChild(Vector3 at, float crawl)
    {
        var root = Scene.Make("lostchild", at);
        root.AddComponent<Being>().health = 10;
        // Nested root, body, lchild, so transform.parent.parent is the root Being whose health the
        // death test reads.
        var go = Part(Part(root, "body"), "lchild");
        var (c, rb, _) = Body<LChildController>(go, "lostchild", 10, 0.5f);
        (c.rb, c.hitsound, c.flying, c.zoom, c.crawlspeed) = (rb, Audio(go), Audio(go), Audio(go), crawl);
        c.facemat = Part(go, "face").AddComponent<MeshRenderer>();
        c.facemat.material = new Material();
        root.SetActive(true);
        return c;
    }

    // A condition on the Path of Healing that needs two more of the given combo.
    static void Expect(PlayerController player, string combo) =>
        (player.d.conditionlist, player.d.counts) = (new List<string> { combo }, new List<int> { 2 });

    // Knocked over, it lies for its 5 s wait and then stands up again.
    static void GetsBackUp(Rigidbody rb)
    {
        rb.freezeRotation = false;
        // 240 frames is still inside the wait, and 20 more take it past the end.
        Engine.Frame(240);
        Assert.False(rb.freezeRotation);
        Engine.Frame(20);
        Assert.True(rb.freezeRotation);
    }

    /// <summary>
    /// True when the normalized direction and the normalized from-to line are within 0.2 of each
    /// other; unit vectors that far apart differ by about 11.5 degrees.
    /// </summary>
    static bool Towards(Vector3 direction, Vector3 from, Vector3 to) =>
        Vector3.Distance(direction.normalized, (to - from).normalized) < 0.2f;

    [Fact]
    public void Runner_ChasesThrowsAndDies()
    {
        var scene = GameScene.Load(1);
        var player = scene.players[0];
        var errors = Scene.Errors();
        GameScene.Make("wall", null, new Vector3(18, 1, 0)).AddComponent<SphereCollider>();
        var r = Runner(new Vector3(12, 1, 0), player.gameObject);
        r.rarmhealth = 1;
        Engine.Frame(50);
        // After 50 frames the runner has left x 12 towards the player and drifted into negative z.
        Assert.True(r.transform.position.x < 11.9f && r.transform.position.z < -0.1f);
        Assert.NotEqual(Vector3.zero, r.arms[1].localEulerAngles);
        var head = r.transform.Find("head");
        // The head's -right axis serves as its facing and must point at the player.
        Assert.True(Towards(-head.right, head.position, player.transform.position));

        // Waits up to 400 frames, stopping as soon as the thrower holds a bullet.
        for (int i = 0; i < 400 && !r.thrower.curbullet; i++) Engine.Frame(1);
        Assert.True(r.anim.GetBool("Throw"));
        Assert.Same(player.aim, r.thrower.curbullet.target);

        GetsBackUp(r.rb);

        var arm = r.arms[0].position;
        // Puts the player 0.9 beyond the left arm, on the line out from the runner's centre
        // through that arm, and one frame there takes the runner from 50 to 25.
        player.transform.position = arm + (arm - r.transform.position).normalized * 0.9f;
        Engine.Frame(1);
        Assert.Equal(25, r.health);

        Engine.Frame(60);
        // From 2.5 units to the left, moving right at 40, the player kills the runner within one
        // frame, and the combo total is then 2.
        player.transform.position = r.transform.position + Vector3.left * 2.5f;
        player.velocity = Vector3.right * 40;
        Engine.Frame(1);
        Assert.False(r.alive);
        Assert.Equal(2, player.d.totalcombo);
        Assert.Equal(2, player.visplane.material.GetFloat("grayScale"));
        Engine.Frame(55);
        // The death leaves one untagged seeya(Clone) after 55 frames; 20 frames later the runner
        // is destroyed, so the implicit bool is false, and the interests list is empty.
        Assert.Single(GameObject.FindGameObjectsWithTag("Untagged"), o => o.name == "seeya(Clone)");
        Assert.True(scene.audio.sounds[2].source.isPlaying);
        Engine.Frame(20);
        Assert.False(r);
        Assert.Empty(scene.preloader.interests);
        Assert.Empty(errors.ToString());
    }

    [Fact]
    public void Gun_TurnsFiresFallsAndDies()
    {
        var scene = GameScene.Load(1);
        var player = scene.players[0];
        var errors = Scene.Errors();
        var g = Gun(new Vector3(0, 1, 10), 1);
        var bar = g.transform.Find("healthbar");
        Engine.Frame(50);
        // The expected yaw comes from the preloader's LookAt from the gun towards the player's aim
        // with a (0, 90, 0) offset; the gun must land within 5 degrees of it.
        var facing = scene.preloader.LookAt(player.aim.position, g.transform.position, new Vector3(0, 90, 0)).y;
        Assert.InRange(g.transform.eulerAngles.y, facing - 5, facing + 5);
        Assert.Equal(0f, g.rb.velocity.x, 2); // backs straight away from the player, turned as it is
        var step = g.feet[3].localEulerAngles;
        Engine.Frame(10);
        Assert.NotEqual(step, g.feet[3].localEulerAngles);

        for (int i = 0; i < 300 && !g.firerate.curbullet; i++) Engine.Frame(1);
        Assert.Same(player.aim, g.firerate.curbullet.target);

        GetsBackUp(g.rb);

        // Health below zero still leaves the bar's z scale at exactly 0, not a negative value.
        g.health = -5;
        Engine.Frame(1);
        Assert.False(g.alive);
        Assert.Equal(0, bar.localScale.z);
        Engine.Frame(55);
        // The gun's seeya is scaled to 2.5 and it uses sound 1, where the runner's uses sound 2.
        Assert.Equal(2.5f, GameObject.Find("seeya(Clone)").transform.localScale.x);
        Assert.True(scene.audio.sounds[1].source.isPlaying);
        Engine.Frame(20);
        Assert.False(g);
        Assert.Empty(errors.ToString());
    }

    [Fact]
    public void LostChild_SnakesCirclesSpitsLungesAndIsLaunchedAtTheBoss()
    {
        var scene = GameScene.Load(1);
        var player = scene.players[0];
        var c = LostChild(new Vector3(3, 1, 10), 0);
        Engine.Frame(1);
        // The spit is fired by hand rather than waited for; two frames later its rigidbody must
        // head for the player's aim and reach it within 50 frames.
        c.Spit();
        Engine.Frame(2);
        var spit = GameObject.Find("poisonspit(Clone)").GetComponent<Rigidbody>();
        Assert.True(Towards(spit.velocity, spit.position, player.aim.position));
        for (int i = 0; i < 50 && Vector3.Distance(spit.position, player.aim.position) > 1; i++) Engine.Frame(1);
        Assert.True(Vector3.Distance(spit.position, player.aim.position) < 1);

        c.crawlspeed = 2;
        Engine.Frame(50);
        // Crawling at 2, it has come from z 10 to below 9 within 50 frames, not yet circling.
        Assert.True(!c.circling && c.transform.position.z < 9);
        for (int i = 0; i < 100 && !c.circling; i++) Engine.Frame(1);
        Assert.True(c.circling);

        for (int i = 0; i < 60 && !c.attack; i++) Engine.Frame(1);
        Engine.Frame(2);
        // During the lunge the child's up axis, not its forward, points at the player's aim.
        Assert.True(Towards(c.transform.up, c.transform.position, player.aim.position));
        Engine.Frame(25);
        // The die33 tag, which lets a hit through any defense in CombatTests, is set 25 frames
        // into the lunge.
        Assert.Equal("die33", c.gameObject.tag);
        Engine.Frame(25);
        Assert.True(c.flying.isPlaying);

        scene.hall.isboss = true;
        // With a boss hall and the boss 30 to the right, the dying child's change in velocity over
        // one frame must point at the boss.
        scene.boss.transform.position = c.transform.position + Vector3.right * 30;
        var (before, from) = (c.rb.velocity, c.transform.position);
        c.health = 0;
        Engine.Frame(1);
        // Its death also zeroes the health of the Being two levels up.
        Assert.Equal(0, c.transform.parent.parent.GetComponent<Being>().health);
        Assert.True(Towards(c.rb.velocity - before, from, scene.boss.transform.position));
        Engine.Frame(50);
        Assert.Equal("die33", c.gameObject.tag);
        Assert.True(c.facemat.material.GetColor("_MainColor").r > 0.9f);
        Engine.Frame(60);
        Assert.False(c);
    }

    [Fact]
    public void Gun_RefusesThenOffersTheBossChallengeThenJoins()
    {
        var scene = GameScene.Load(1);
        var (p, player) = (scene.preloader, scene.players[0]);
        var g = Gun(new Vector3(0, 1, 4), 0);
        // Pressing and releasing interact near the gun before event 1 gets only a refusal in the
        // console, with no party place and no challenge.
        Scene.Press(player, "interact", 1);
        Engine.Frame(1);
        Scene.Press(player, "interact", 0);
        Engine.Frame(60);
        Assert.Matches("(not|n't) be", player.d.console.text);
        Assert.DoesNotContain(g.transform, p.parties[0]);
        Assert.False(player.d.challenge);

        // With event 1 set, the same press starts the boss challenge, lifts the player above y
        // 1000 and shrinks the gun's head to zero scale.
        p.events[1] = true;
        Scene.Press(player, "interact", 1);
        Engine.Frame(20);
        Assert.Equal("boss", player.d.challengetype);
        Assert.True(player.d.challenge && player.transform.position.y > 1000);
        Assert.Contains("1354RR$RR@$@$$@$RRRRR$", player.textqueue);
        Assert.Equal(Vector3.zero, g.head.localScale);

        // Winning sets event 2, and 150 frames later the gun has joined the first player's party.
        player.d.boss.health = 0;
        Engine.Frame(1);
        Assert.True(p.events[2]);
        Engine.Frame(150);
        Assert.Contains(g.transform, p.parties[0]);
    }

    [Theory]
    [InlineData("speedrunner", 30, 0, 29)]
    [InlineData("speedrunner", 10, 20, 0)]
    [InlineData("GUN", 30, 0, 29)]
    [InlineData("lostchild", 30, 0, 29)]
    public void PlayerHit_HurtsByRelativeSpeedAndCountsUnderItsId(string id, float speed, float towards, float loss)
    {
        var scene = GameScene.Load(1);
        var player = scene.players[0];
        var at = new Vector3(20, 1, 0);
        Being b = id == "GUN" ? Gun(at, 0) : id == "lostchild" ? LostChild(at, 0) : Runner(at, player.gameObject);
        var health = b.health;
        Expect(player, "hit " + id);
        Engine.Frame(60);
        // Places the player 1.3 plus the collider radius behind the body in z, so the frame at
        // these speeds brings them together.
        player.transform.position = b.transform.position - Vector3.forward * (1.3f + b.GetComponent<SphereCollider>().radius);
        player.velocity = Vector3.forward * speed;
        b.GetComponent<Rigidbody>().velocity = -Vector3.forward * towards;
        Engine.Frame(1);
        Assert.Equal(loss, health - b.health, 0);
        Assert.Equal(loss > 0 ? 1 : 2, player.d.counts[0]);
    }

    [Fact]
    public void LostChild_KilledIsReflectedIntoTheNearestBeing()
    {
        var scene = GameScene.Load(1);
        var player = scene.players[0];
        var c = LostChild(new Vector3(0, 1, -20), 0);
        var g = Gun(c.transform.position + Vector3.forward * 8, 0);
        Expect(player, "reflect lost child into GUN");
        Engine.Frame(60);
        // Rammed from 1.8 to its left at 30, the child is sent into the gun 8 ahead in z: within
        // 22 frames the gun is hurt and the reflect condition drops to 1.
        player.transform.position = c.transform.position + Vector3.left * 1.8f;
        player.velocity = Vector3.right * 30;
        Engine.Frame(22);
        Assert.True(g.health < 100);
        Assert.Equal(1, player.d.counts[0]);
    }

    [Fact]
    public void Chasers_TargetTheNearestPlayerElseTheNearestInterest()
    {
        var scene = GameScene.Load(2);
        var (p, players) = (scene.preloader, scene.players);
        var c = LostChild(new Vector3(12.5f, 1, 0), 0);
        Engine.Frame(1);
        // Going by the test's name, the nearer player is chosen, here the second one.
        Assert.Same(players[1].aim, c.target);

        foreach (var player in players) player.transform.position += Vector3.forward * 200;
        // With both players 200 away in z, the interests at 30 and 10 ahead decide, and the child
        // targets the one 10 away.
        foreach (var z in new[] { 30, 10 }) p.AddInterest(GameScene.Make("interest", null, c.transform.position + Vector3.forward * z).transform);
        Engine.Frame(1);
        Assert.Equal(10, Vector3.Distance(c.target.position, c.transform.position), 0);
    }

    [Fact]
    public void Runner_StepsWhileUprightOnTheGroundWithNoTargetInReach()
    {
        var scene = GameScene.Load(1);
        var errors = Scene.Errors();
        var r = Runner(new Vector3(80, 1, 0), scene.players[0].gameObject);
        Engine.Frame(15);
        Assert.True(r.footstep.isPlaying);
        // Knocked over for 15 frames, then stood up with the sound stopped by hand, so a playing
        // footstep afterwards must come from a new step.
        r.rb.freezeRotation = false;
        Engine.Frame(15);
        r.rb.freezeRotation = true;
        r.footstep.Stop();
        Engine.Frame(15);
        Assert.True(r.footstep.isPlaying); // steps again once back up on the ground
        Engine.Frame(95);
        // After 140 frames in all at x 80 the runner still has no target.
        Assert.Null(r.target);
        Assert.Empty(errors.ToString());
    }

    [Fact]
    public void Party_RecruitedBeingsStopChasingAndFollowTheirPlayer()
    {
        var scene = GameScene.Load(1);
        var (p, player) = (scene.preloader, scene.players[0]);
        var r = Runner(new Vector3(30, 1, 10), player.gameObject);
        var g = Gun(new Vector3(-30, 1, 10), 1);
        var c = LostChild(new Vector3(0, 1, 30), 5);
        // Fifty frames after joining party 0, each creature's own speed field is 0, the player's
        // transform is first in its ignore list, and it stays within 9 to 25 of the player.
        foreach (var being in new Being[] { r, g, c }) p.AddToParty(being.transform, 0);
        Engine.Frame(50);
        Assert.Equal((0f, 0f, 0f), (r.runspeed, g.speed, c.crawlspeed));
        Assert.All(new Being[] { r, g, c }, b => Assert.Same(player.transform, b.ignore[0]));
        Assert.All(new Being[] { r, g, c }, b => Assert.InRange(Vector3.Distance(b.transform.position, player.transform.position), 9, 25));
    }
}
