using UnityEngine;
using Xunit;

public class PropTests
{
    [Fact]
    public void PlacementHelpers_MoveWhileInAMovebitchTrigger()
    {
        GameScene.Load(1);
        var zone = Scene.Make("zone", new Vector3(50, 5, 0));
        zone.tag = "movebitch";
        var trigger = zone.AddComponent<SphereCollider>();
        trigger.isTrigger = true;
        trigger.radius = 3;
        var mover = Scene.Make("mover", new Vector3(50, 5, 0));
        mover.AddComponent<SphereCollider>();
        mover.AddComponent<Rigidbody>().isKinematic = true;
        mover.AddComponent<movebitchote>().scrolldirection = 2;
        zone.SetActive(true);
        mover.SetActive(true);
        Engine.Frame(50);
        Assert.Equal(3f, mover.transform.position.y, 1);
    }
}
