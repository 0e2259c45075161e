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
        var errors = Scene.Errors();
        d.SetChallenge("wave", p.matcat[0], 180, 4, new[] { "reach combo 5" }, new[] { 1 }, p.maps[0], Color.green,
            new List<List<Being>> { new List<Being> { p.catalogue[0] }, new List<Being> { p.catalogue[1], p.catalogue[2] } },
            new[] { 1 });
        Assert.Equal(2001f, scene.players[0].transform.position.y, 3);
        Assert.Equal(2, d.wavecount);
        Assert.Equal(new[] { "being1(Clone)", "being2(Clone)" }, d.curwave.Select(b => b.name));

        foreach (var being in d.curwave) Object.Destroy(being.gameObject);
        Engine.Frame(60);
        Assert.Equal(1, d.wavecount);
        Assert.Equal("being0(Clone)", d.curwave.Single().name);
        Assert.Contains("Wave 1", d.consoled);

        Object.Destroy(d.curwave[0].gameObject);
        Engine.Frame(60);
        Assert.False(d.challenge);
        Assert.True(p.events[1]);
        Assert.True(Vector3.Distance(p.ogpos[0], scene.players[0].transform.position) < 0.1f);
        Assert.Empty(errors.ToString());
    }

    [Theory]
    [InlineData(0, 150)]
    [InlineData(65, 0)]
    public void Challenges_RaceFromThePreloaderCountsCompletingInTime(float late, int emitted)
    {
        var scene = GameScene.Load(1);
        var p = scene.preloader;
        var player = scene.players[0];
        GameObject.Find("ground").SetActive(false);
        player.transform.position = new Vector3(-9, -100, -9);
        Engine.Frame(1);
        Assert.True(player.d.challenge);
        Assert.Equal(new[] { "slide for 5 seconds", "complete in under 60 seconds" }, player.d.conditionlist);

        player.d.challengetime -= late;
        player.transform.position = player.d.goal.position;
        Engine.Frame(1);
        Assert.False(player.d.challenge);
        Assert.True(p.events[101]);
        Assert.Equal(emitted, player.d.particulates.particleCount);
    }
}
