/*
 * Checks challenges and the endless halls by loading a GameScene with one or two players, stepping
 * it with Engine.Frame and asserting on the state that results. A challenge is started either by
 * calling SetChallenge on a player's d or by moving a player into the preloader's start point. It
 * is then ended by destroying wave members, zeroing the boss's or the players' health, or reaching
 * the goal. Wins are read from preloader.events, indexed by the event numbers passed in the last
 * int array.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ChallengeTests
{
    [Fact]
    public void Challenges_WaveIsWonAfterItsLastWave()
    {
        var scene = GameScene.Load(1);
        var p = scene.preloader;
        var d = scene.players[0].d;
        // Captured before the challenge starts, so an error logged while spawning or during any
        // later frame fails the final Assert.Empty.
        var errors = Scene.Errors();
        // The waves are listed first to last, yet the asserts show the last inner list (catalogue
        // 1 and 2) spawning first with wavecount 2, and the count dropping to 1 for catalogue 0
        // once that wave is cleared.
        d.SetChallenge("wave", p.matcat[0], 180, 4, new[] { "reach combo 5" }, new[] { 1 }, p.maps[0], Color.green,
            new List<List<Being>> { new List<Being> { p.catalogue[0] }, new List<Being> { p.catalogue[1], p.catalogue[2] } },
            new[] { 1 });
        // Starting the challenge lifts the player to a y of 2001; the end of the test checks they
        // come back to ogpos[0].
        Assert.Equal(2001f, scene.players[0].transform.position.y, 3);
        Assert.Equal(2, d.wavecount);
        Assert.Equal(new[] { "being1(Clone)", "being2(Clone)" }, d.curwave.Select(b => b.name));

        foreach (var being in d.curwave) Object.Destroy(being.gameObject);
        // Sixty frames pass before the next wave and the console line "Wave 1" are checked.
        Engine.Frame(60);
        Assert.Equal(1, d.wavecount);
        Assert.Equal("being0(Clone)", d.curwave.Single().name);
        Assert.Contains("Wave 1", d.consoled);

        Object.Destroy(d.curwave[0].gameObject);
        Engine.Frame(60);
        Assert.False(d.challenge);
        Assert.True(p.events[1]);
        // Winning puts the player back at the preloader's ogpos[0], to within 0.1.
        Assert.True(Vector3.Distance(p.ogpos[0], scene.players[0].transform.position) < 0.1f);
        Assert.Empty(errors.ToString());
    }

    [Fact]
    public void Challenges_BossIsWonAndFallsAndAllDownAreHandled()
    {
        var scene = GameScene.Load(2);
        var p = scene.preloader;
        var (a, b) = (scene.players[0], scene.players[1]);
        a.d.SetChallenge("boss", p.matcat[3], 100, 7, new[] { "hit boss" }, new[] { 1 }, p.maps[2], Color.gray,
            null, new[] { 2 }, 3);
        // A second SetChallenge while the boss fight runs must be ignored: challengetype stays
        // "boss".
        a.d.SetChallenge("race", p.matcat[1], 100, 5, new[] { "slide" }, new[] { 1 }, p.maps[1], Color.blue, null,
            new[] { 101 });
        Assert.Equal("boss", a.d.challengetype);
        Assert.Equal(new[] { "hit boss" }, b.d.conditionlist);
        // The partner b shares a's conditions and is placed 10 units to the right of a's
        // spawnpoint.
        Assert.Equal(a.d.spawnpoint + Vector3.right * 10, b.transform.position);

        // With b at y 1500 and 3.1 s of airtime, one frame counts it as a fall and returns it to
        // the spawnpoint.
        b.transform.position = new Vector3(0, 1500, 0);
        b.airtime = 3.1f;
        Engine.Frame(1);
        Assert.True(Vector3.Distance(a.d.spawnpoint, b.transform.position) < 0.1f);
        // The boss at 0 health wins event 2 and ends the challenge for b as well.
        a.d.boss.health = 0;
        Engine.Frame(1);
        Assert.True(p.events[2]);
        Assert.False(b.d.challenge);

        a.d.SetChallenge("race", p.matcat[1], 100, 5, new[] { "slide" }, new[] { 1 }, p.maps[1], Color.blue, null,
            new[] { 101 });
        // With every player down the race is lost: event 101 stays unset, givehealth is false and
        // a's health is put back to 100.
        a.health = b.health = 0;
        Engine.Frame(1);
        Assert.False(a.d.challenge);
        Assert.False(p.events[101]);
        Assert.False(a.d.givehealth);
        Assert.Equal(100, a.health);
    }

    [Theory]
    [InlineData(0, 150)]
    [InlineData(65, 0)]
    public void Challenges_RaceFromThePreloaderCountsCompletingInTime(float late, int emitted)
    {
        var scene = GameScene.Load(1);
        var p = scene.preloader;
        var player = scene.players[0];
        // With the ground off, the player placed at (-9, -100, -9) starts the preloader's race
        // within one frame.
        GameObject.Find("ground").SetActive(false);
        player.transform.position = new Vector3(-9, -100, -9);
        Engine.Frame(1);
        Assert.True(player.d.challenge);
        Assert.Equal(new[] { "slide for 5 seconds", "complete in under 60 seconds" }, player.d.conditionlist);

        // Rows: taking 0 off challengetime meets "complete in under 60 seconds" and bursts 150
        // particles; taking 65 off still wins event 101 at the goal but emits none.
        player.d.challengetime -= late;
        player.transform.position = player.d.goal.position;
        Engine.Frame(1);
        Assert.False(player.d.challenge);
        Assert.True(p.events[101]);
        Assert.Equal(emitted, player.d.particulates.particleCount);
    }

    [Fact]
    public void EndlessHalls_SpawnAsPlayersNearAndEndInTheBossHall()
    {
        var scene = GameScene.Load(1);
        var p = scene.preloader;
        var hall = scene.hall;
        var player = scene.players[0];
        Engine.Frame(1);
        Assert.Equal(1, hall.halls);
        // Halls are laid 114.69 apart in x from 30: the first at 144.69, the second at 259.38.
        Assert.Equal(30 + 114.69f, hall.newhall.transform.position.x, 2);
        Assert.Contains(hall.newhall, p.curgame);
        Assert.Equal(3, p.curgame.Where(g => g.name == "item(Clone)").Distinct().Count());
        Assert.Same(hall.worldsongs[0], scene.music.songs[1].song.clip);

        // Standing 40 short of the newest hall's x is near enough to spawn the next one.
        player.transform.position = new Vector3(hall.newhall.transform.position.x - 40, 1, 0);
        Engine.Frame(1);
        Assert.Equal(2, hall.halls);
        Assert.Equal(30 + 2 * 114.69f, hall.newhall.transform.position.x, 2);

        // Event 4 makes the next hall the boss hall and queues the hint line.
        p.events[4] = true;
        Engine.Frame(1);
        Assert.True(hall.isboss);
        Assert.Equal("seek that which is at the end", player.textqueue.Last());
        player.transform.position = new Vector3(hall.newhall.transform.position.x - 40, 1, 0);
        Engine.Frame(1);
        Assert.Equal("bosshall(Clone)", hall.newhall.name);
        Assert.True(scene.boss.isactivated);
        Assert.Equal(hall.newhall.transform.position.x, scene.boss.transform.position.x, 2);
        // Going 100 past the boss hall spawns nothing more: the count stays at 3.
        player.transform.position = hall.newhall.transform.position + new Vector3(100, 1, 0);
        Engine.Frame(5);
        Assert.Equal(3, hall.halls);

        // SetWorld picks the fight song for the world by its index into worldfightsongs.
        hall.world = 1;
        hall.SetWorld();
        Assert.Same(hall.worldfightsongs[1], scene.music.songs[1].fightsong.clip);
    }
}
