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
}
