/*
 * Checks collision damage and combos: players ramming each other, Preloader.TakeDamage called
 * directly with chosen speeds, defense and bonus, and the Path of Healing condition completed
 * through SetCombo. Each test loads a fresh GameScene, sets velocities or presses input, and reads
 * back health, the returned damage, combo totals, particles, sounds and console text. Damage
 * results come as worked rows in a theory so each rule can be seen on its own.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests
{
    [Fact]
    public void CollisionDamage_RammingAPlayerHurtsAndKnocksBack()
    {
        var scene = GameScene.Load(2);
        var (a, b) = (scene.players[0], scene.players[1]);
        // A yaw of 90 with move held forward drives player a into b; the loop stops at the first
        // frame b loses health, or after 100 frames.
        a.transform.eulerAngles = new Vector3(0, 90, 0);
        Scene.Press(a, "move", 0, 1);
        for (int i = 0; i < 100 && b.health == 100; i++) Engine.Frame(1);

        Assert.InRange(b.health, 88, 95);
        Assert.Equal(100, a.health);
        // The rammer takes no damage but is knocked back, its x velocity turning negative.
        Assert.True(a.velocity.x < 0);
        Assert.True(a.d.totalcombo >= 1);
        Assert.True(b.hitsound.isPlaying);
        Assert.InRange(b.hitsound.volume, 0.3f, 0.9f);
        Engine.Frame(1);
        Assert.True(GameObject.Find("blood(Clone)"));
    }

    /// <summary>
    /// Rows, with the hitter 3 units along +x: closing at 10 does 10; a defense of 6 turns that hit
    /// to 0, not 4; a dmultiplier of 5 raises it to 15; closing at 4 does nothing, nor does the
    /// hitter pulling away at 20.
    /// </summary>
    [Theory]
    [InlineData(10, 0, 0, 0, 10)]
    [InlineData(10, 0, 6, 0, 0)]
    [InlineData(10, 0, 0, 5, 15)]
    [InlineData(4, 0, 0, 0, 0)]
    [InlineData(4, 20, 0, 0, 0)]
    public void CollisionDamage_RelativeSpeedLessDefenseWithParryAndBonus(float playerspeed, float hitterspeed,
        float defense, float bonus, float damage)
    {
        var scene = GameScene.Load(1);
        var player = scene.players[0];
        var hitter = Scene.Make("hitter", new Vector3(3, 1, 0));
        var rb = hitter.AddComponent<Rigidbody>();
        rb.freezeRotation = true;
        rb.velocity = new Vector3(hitterspeed, 0, 0);
        player.velocity = new Vector3(playerspeed, 0, 0);
        if (bonus > 0) player.gameObject.AddComponent<DMultiplier>().dmultiplier = bonus;
        hitter.SetActive(true);
        Assert.Equal(damage, scene.preloader.TakeDamage(player.gameObject, rb, defense, 0, "hit thing", player.hitsound), 3);
    }

    [Fact]
    public void CollisionDamage_TumblingBodiesAndDie33IgnoreDefenseAndFarHitsNothing()
    {
        var scene = GameScene.Load(1);
        var p = scene.preloader;
        var player = scene.players[0];
        var hitter = Scene.Make("hitter", new Vector3(3, 1, 0));
        // Unlike the theory, this rigidbody leaves freezeRotation off, and a defense of 50 is then
        // not taken off: all 8 of the speed comes through.
        var rb = hitter.AddComponent<Rigidbody>();
        hitter.SetActive(true);
        player.velocity = new Vector3(8, 0, 0);
        Assert.Equal(8, p.TakeDamage(player.gameObject, rb, 50, 0, "hit", player.hitsound), 3);

        var child = Scene.Make("child", new Vector3(3, 1, 0));
        // The die33 tag likewise lets all 12 of the child's speed through a defense of 50.
        child.tag = "die33";
        child.AddComponent<Rigidbody>().velocity = new Vector3(0, 0, 12);
        child.SetActive(true);
        Assert.Equal(12, p.TakeDamage(child, rb, 50, 0, "hit", player.hitsound), 3);

        // At 500 units away the hitter is out of reach and does nothing.
        hitter.transform.position = new Vector3(500, 1, 0);
        Assert.Equal(0, p.TakeDamage(child, rb, 0, 0, "hit", player.hitsound));
    }

    [Fact]
    public void Combo_PathOfHealingGivesHealthBackAndDrawsAnother()
    {
        var scene = GameScene.Load(2);
        var player = scene.players[0];
        var d = player.d;
        Engine.Frame(3);
        var condition = d.conditionlist.Single();
        // The console shows the path name and then each condition with the count it still needs,
        // here 1.
        Assert.Equal("The Path of Healing:\n" + condition + ": 1" + System.Environment.NewLine, player.d.console.text);

        player.health = 40;
        // The last word of the condition is its combo name, so one SetCombo finishes the only
        // condition.
        d.SetCombo(condition.Split(' ').Last());
        Assert.Empty(d.conditionlist);
        Assert.Equal(Color.green, d.desiredColor);
        Assert.Equal(150, d.particulates.particleCount);
        Assert.Equal(1, d.totalcombo);
        Engine.Frame(1);
        // The health refill lands on the next frame, 40 becoming 100, and another condition is
        // drawn.
        Assert.Equal(100, player.health);
        Assert.Single(d.conditionlist);
        Assert.True(d.speaker.isPlaying);
        Engine.Frame(14);
        // Fourteen frames later player 0's console has turned green while the other player's is
        // red.
        Assert.True(d.console.color.g > 0.9f && scene.players[1].d.console.color.r > 0.9f);

        // After 260 more frames the combo total has fallen back to 0.
        Engine.Frame(260);
        Assert.Equal(0, d.totalcombo);
        scene.hall.isboss = true;
        Engine.Frame(2);
        Assert.Equal("Lost Innocence: 100/100", player.d.console.text);
    }

    [Fact]
    public void Combo_LostChallengeWithholdsHealthOnce()
    {
        var scene = GameScene.Load(1);
        var p = scene.preloader;
        var player = scene.players[0];
        var d = player.d;
        // With 1 in place of the 100 used elsewhere, this race is lost within 30 frames.
        d.SetChallenge("race", p.matcat[1], 1, 5, new[] { "slide for 5 seconds" }, new[] { 1 }, p.maps[1], Color.blue,
            null, new[] { 101 });
        player.health = 40;
        Engine.Frame(30);
        Assert.False(d.challenge);
        Assert.False(p.events[101]);
        // The loss leaves health at 40; the next completed combo still refills it to 100.
        Assert.Equal(40, player.health);
        d.SetCombo(d.conditionlist.Single().Split(' ').Last());
        Engine.Frame(1);
        Assert.Equal(100, player.health);
    }
}
