using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void Start_SetsUpEachPlayer()
    {
        var scene = GameScene.Load(2);
        var p = scene.preloader;
        var (a, b) = (scene.players[0], scene.players[1]);

        Assert.Equal(new[] { a.transform }, p.parties[0]);
        Assert.Same(b.party, p.parties[1]);
        Assert.Empty(b.textqueue);
        Assert.NotSame(a.visplane, b.visplane);
        Assert.Same(a.visplane.transform.parent, b.visplane.transform.parent);
        Assert.Equal(25f, b.visplane.transform.localPosition.x - a.visplane.transform.localPosition.x, 3);
        Assert.Same(p.rtexs[1], b.visplane.material.mainTexture);
        Assert.Same(p.rtexs[1], b.maincam.targetTexture);
        Assert.Equal(60f / 1.1f, b.maincam.fieldOfView, 3);
        Assert.NotSame(a.d, b.d);
        Assert.Same(b.maincam.transform.GetChild(1).GetChild(1).GetComponent<TMPro.TMP_Text>(), b.d.console);
        Assert.Contains("player", b.d.targets);
        Assert.Equal(0.75f, a.visplane.transform.parent.localScale.x, 3);
        Assert.Equal(new[] { a.transform, b.transform }, p.priorities);
        Assert.Equal(p.priorities, scene.hall.players);
    }

    [Fact]
    public void PlayerControl_MovesTurnsSlidesAndPauses()
    {
        var scene = GameScene.Load(1);
        var player = scene.players[0];
        Scene.Press(player, "move", 0, 1);
        Scene.Press(player, "slide", 1);
        Engine.Frame(50);
        Assert.True(player.transform.position.z > 5);
        Assert.Equal(1f, player.transform.position.y, 1);
        Assert.True(player.isGrounded);
        Assert.Equal(1f, player.scrolldirection);
        Assert.Equal(1f, player.slidetime, 2);
        Assert.True(player.d.totalcombo >= 0.9f);

        Scene.Press(player, "slide", 0);
        Scene.Press(player, "look", 10, 5);
        Engine.Frame(10);
        Assert.Equal(0, player.slidetime);
        Assert.True(player.transform.eulerAngles.y > 10);
        Assert.True(player.cam.transform.localEulerAngles.x > 180);

        Scene.Press(player, "pause", 1);
        Engine.Frame(5);
        var yaw = player.transform.eulerAngles.y;
        Engine.Frame(5);
        Assert.True(player.isPause);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(scene.preloader.ptButton.gameObject.activeSelf);
        Assert.Equal(yaw, player.transform.eulerAngles.y);

        Scene.Press(player, "pause", 0);
        Engine.Frame(1);
        Scene.Press(player, "pause", 1);
        Engine.Frame(1);
        Assert.False(player.isPause);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void Respawn_SendsAPlayerBackAndResetsTheWorldWhenAllAreDown()
    {
        var scene = GameScene.Load(2);
        var p = scene.preloader;
        var (a, b) = (scene.players[0], scene.players[1]);
        var errors = Scene.Errors();
        var scale = b.visplane.transform.localScale;
        b.transform.position = new Vector3(40, 1, 40);
        b.health = -5;
        Engine.Frame(2);
        Assert.True(Vector3.Distance(p.ogpos[1], b.transform.position) < 0.1f);
        Assert.Equal(100, b.health);
        Engine.Frame(30);
        Assert.True(b.visplane.transform.localScale.x < scale.x / 2);
        Engine.Frame(80);
        Assert.Equal(scale.x, b.visplane.transform.localScale.x, 2);
        Assert.Equal(1, b.deaths);
        Assert.Equal(0, a.deaths);

        var level = new GameObject("level");
        p.curgame.Add(level);
        scene.hall.halls = 3;
        scene.boss.health = 1;
        a.health = b.health = 0;
        Engine.Frame(2);
        Assert.False(level);
        Assert.Equal(1, scene.hall.halls);
        Assert.Equal(scene.boss.maxHealth, scene.boss.health);
        Assert.Equal(100, a.health);
        Engine.Frame(110);
        Assert.Equal(2, b.deaths);
        Assert.Equal(1, a.deaths);
        Assert.Empty(errors.ToString());
    }
}
