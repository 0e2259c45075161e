using System;
using System.IO;
using UnityEngine;

// The stand-in is global state, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class Scene
{
    public static void Press(PlayerController player, string action, float x, float y = 0) =>
        player.pI.actions[action].Set(x, y);

    // What the scripts threw from here on, as the engine's console prints it.
    public static StringWriter Errors()
    {
        var errors = new StringWriter();
        Console.SetError(errors);
        return errors;
    }

    // A scene object built inactive, woken once the test has set its fields.
    public static GameObject Make(string name, Vector3 position = default)
    {
        var go = GameScene.Make(name, null, position);
        go.SetActive(false);
        return go;
    }
}
