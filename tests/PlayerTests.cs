/*
 * Drives the player scripts with one or two players loaded. Inputs come from Scene.Press or from
 * direct field writes, frames advance through Engine.Frame, and each test then reads what the
 * scripts changed. The preloader holds state shared by all players: parties, render textures,
 * start positions in ogpos and the curgame list. Assertions therefore read it alongside each
 * player's own fields. Tests that end by checking errors call Scene.Errors before stepping, so
 * anything written to the error stream after that point makes them fail.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void Start_SetsUpEachPlayer()
    {
        // Two players are loaded so the per-player setup can be compared. Each player gets its own
        // party, view plane, render texture and d object, while both view planes hang from one
        // parent.
        var scene = GameScene.Load(2);
        var p = scene.preloader;
        var (a, b) = (scene.players[0], scene.players[1]);

        // Player zero's party starts with only its own transform. Player one's party field is the
        // very list stored as the preloader's second party.
        Assert.Equal(new[] { a.transform }, p.parties[0]);
        Assert.Same(b.party, p.parties[1]);
        Assert.Empty(b.textqueue);
        Assert.NotSame(a.visplane, b.visplane);
        Assert.Same(a.visplane.transform.parent, b.visplane.transform.parent);
        // Under the shared parent, player one's plane sits 25 units further along x than player
        // zero's, checked to three decimals.
        Assert.Equal(25f, b.visplane.transform.localPosition.x - a.visplane.transform.localPosition.x, 3);
        Assert.Same(p.rtexs[1], b.visplane.material.mainTexture);
        Assert.Same(p.rtexs[1], b.maincam.targetTexture);
        // The expected field of view is 60 divided by 1.1, about 54.545.
        Assert.Equal(60f / 1.1f, b.maincam.fieldOfView, 3);
        Assert.NotSame(a.d, b.d);
        // The console text is reached by path: the camera's second child, then that child's second
        // child.
        Assert.Same(b.maincam.transform.GetChild(1).GetChild(1).GetComponent<TMPro.TMP_Text>(), b.d.console);
        Assert.Contains("player", b.d.targets);
        Assert.Equal(0.75f, a.visplane.transform.parent.localScale.x, 3);
        // priorities holds the player transforms in player order, and the hall's players list must
        // match it element for element.
        Assert.Equal(new[] { a.transform, b.transform }, p.priorities);
        Assert.Equal(p.priorities, scene.hall.players);
    }

    [Fact]
    public void PlayerControl_MovesTurnsSlidesAndPauses()
    {
        var scene = GameScene.Load(1);
        var player = scene.players[0];
        // Forward input goes on the move action's y axis. Slide is held at the same time for the
        // whole 50 frames.
        Scene.Press(player, "move", 0, 1);
        Scene.Press(player, "slide", 1);
        Engine.Frame(50);
        Assert.True(player.transform.position.z > 5);
        Assert.Equal(1f, player.transform.position.y, 1);
        Assert.True(player.isGrounded);
        Assert.Equal(1f, player.scrolldirection);
        // At 0.02 s per frame, 50 frames of sliding add up to a slidetime of 1. The combo must
        // have reached at least 0.9 by then.
        Assert.Equal(1f, player.slidetime, 2);
        Assert.True(player.d.totalcombo >= 0.9f);

        // Releasing slide resets slidetime to zero. A look input of (10, 5) turns the body's yaw
        // past 10 degrees and leaves the camera's local pitch above 180, a negative pitch wrapped
        // into 0 to 360.
        Scene.Press(player, "slide", 0);
        Scene.Press(player, "look", 10, 5);
        Engine.Frame(10);
        Assert.Equal(0, player.slidetime);
        Assert.True(player.transform.eulerAngles.y > 10);
        Assert.True(player.cam.transform.localEulerAngles.x > 180);

        // Yaw is sampled five frames after pause is pressed and must not move over five more. Look
        // input is ignored while paused even though the look action is still held.
        Scene.Press(player, "pause", 1);
        Engine.Frame(5);
        var yaw = player.transform.eulerAngles.y;
        Engine.Frame(5);
        Assert.True(player.isPause);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(scene.preloader.ptButton.gameObject.activeSelf);
        Assert.Equal(yaw, player.transform.eulerAngles.y);
        Assert.True(player.velocity.magnitude < 0.5f);

        // Holding pause for ten frames kept it paused, so switching back needs a release frame
        // followed by a new press.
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
        // The view plane's scale is captured before the death so the shrink and the later restore
        // can be measured against it.
        var scale = b.visplane.transform.localScale;
        b.transform.position = new Vector3(40, 1, 40);
        // Negative health counts as down. Within two frames the player is back at its own start
        // position, ogpos[1], with health refilled to 100.
        b.health = -5;
        Engine.Frame(2);
        Assert.True(Vector3.Distance(p.ogpos[1], b.transform.position) < 0.1f);
        Assert.Equal(100, b.health);
        Engine.Frame(30);
        // Thirty frames after the respawn the plane is narrower than half its width. By 110 frames
        // it is back to the captured size.
        Assert.True(b.visplane.transform.localScale.x < scale.x / 2);
        Engine.Frame(80);
        Assert.Equal(scale.x, b.visplane.transform.localScale.x, 2);
        Assert.Equal(1, b.deaths);
        Assert.Equal(0, a.deaths);

        // An extra level object is listed in curgame. Unity's overloaded bool on the destroyed
        // object then shows whether the world reset removed it.
        var level = new GameObject("level");
        p.curgame.Add(level);
        scene.hall.halls = 3;
        scene.boss.health = 1;
        // Both players down in the same frame triggers the world reset: halls goes back to 1 and
        // the boss is refilled to maxHealth.
        a.health = b.health = 0;
        Engine.Frame(2);
        Assert.False(level);
        Assert.Equal(1, scene.hall.halls);
        Assert.Equal(scene.boss.maxHealth, scene.boss.health);
        Assert.Equal(100, a.health);
        Engine.Frame(110);
        // This second down adds one death to each player, so b ends with 2 and a with 1.
        Assert.Equal(2, b.deaths);
        Assert.Equal(1, a.deaths);
        Assert.Empty(errors.ToString());
    }

    [Fact]
    public void Talking_QueuesTypesAndAdvancesLines()
    {
        var scene = GameScene.Load(1);
        var p = scene.preloader;
        var player = scene.players[0];
        var creature = Scene.Make("creature", new Vector3(0, 1, 3));
        creature.SetActive(true);
        // Without interact held, GenerateText queues nothing for the player.
        p.GenerateText(creature.transform, "talk to creature", new[] { "I" }, new[] { "will be" }, new[] { "chum" });
        Assert.Empty(player.textqueue);

        Scene.Press(player, "interact", 1);
        // With interact held, the same call joins the three word groups into one queued line,
        // separated by newlines and growing indents. It also recruits the creature into player
        // zero's party and adds 1 to the combo.
        p.GenerateText(creature.transform, "talk to creature", new[] { "I" }, new[] { "will be" }, new[] { "chum" });
        Assert.Equal("I\n  will be\n     chum", player.textqueue.Single());
        Assert.Contains(creature.transform, p.parties[0]);
        Assert.Equal(1, player.d.totalcombo);
        // ForceText queues a second line behind the first. Interact is then released so that a
        // later press can advance the text.
        p.ForceText(player, new[] { "second line" });
        Scene.Press(player, "interact", 0);
        Engine.Frame(60);
        // After 60 frames the first line is fully typed into the console and the player is marked
        // as talking.
        Assert.True(player.istalking);
        Assert.Equal("I\n  will be\n     chum", player.d.console.text);

        Scene.Press(player, "interact", 1);
        Engine.Frame(30);
        Assert.Equal("second line", player.d.console.text);
        // While the player is still talking, SendText to the creature returns false and queues
        // nothing.
        Assert.False(p.SendText(creature.transform, "talk to creature", new[] { "busy" }));
        Assert.Empty(player.textqueue);
    }

    [Fact]
    public void Talking_SendTextRecruitsOnFriendlyWordsOnly()
    {
        var scene = GameScene.Load(1);
        var p = scene.preloader;
        var player = scene.players[0];
        var creature = Scene.Make("creature", new Vector3(0, 1, 3));
        creature.SetActive(true);
        Scene.Press(player, "interact", 1);
        // SendText returns true when the text is sent. Without the trailing true argument the
        // creature is still not added to the party.
        Assert.True(p.SendText(creature.transform, "talk", new[] { "I" }, new[] { "can't be" }, new[] { "friend" }));
        Assert.DoesNotContain(creature.transform, p.parties[0]);
        // istalking is cleared by hand so that the next SendText is not refused as busy.
        player.istalking = false;
        Assert.True(p.SendText(creature.transform, "talk", new[] { "I" }, new[] { "can't be" }, new[] { "friend" }, null, true));
        Assert.Contains(creature.transform, p.parties[0]);
        player.istalking = false;
        creature.transform.position = new Vector3(0, 1, 20);
        // With the creature moved out to z 20, a range argument of 10 is refused and 30 is
        // accepted.
        Assert.False(p.SendText(creature.transform, "talk", new[] { "far" }, null, false, 10));
        Assert.True(p.SendText(creature.transform, "talk", new[] { "far" }, null, false, 30));
    }

    [Fact]
    public void Party_RecruitsAndAnnouncesALoss()
    {
        var scene = GameScene.Load(2);
        var p = scene.preloader;
        var b = scene.players[1];
        var friend = Scene.Make("friend");
        // AddToParty appends the friend after player one's own transform. It starts that player's
        // particle system with a material named mat4 and loads the player's fourth sound into the
        // speaker.
        p.AddToParty(friend.transform, 1);
        Assert.Equal(new[] { b.transform, friend.transform }, p.parties[1]);
        Assert.Equal("mat4", p.particles[1].GetComponent<ParticleSystemRenderer>().material.name);
        Assert.True(p.particles[1].isPlaying);
        Assert.Same(b.d.sounds[3], b.d.speaker.clip);

        // Removal announces the loss only in the owning player's text queue. Player zero hears
        // nothing.
        p.RemoveFromParty(friend.transform);
        Assert.Equal(new[] { b.transform }, p.parties[1]);
        Assert.Equal("party member lost :(", b.textqueue.Single());
        Assert.Empty(scene.players[0].textqueue);
        p.AddToParty(friend.transform, 1);
        // Passing false removes the member without a message, so the queue still holds just the
        // first announcement.
        p.RemoveFromParty(friend.transform, false);
        Assert.Single(b.textqueue);
    }
}
