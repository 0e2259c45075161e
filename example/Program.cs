/*
 * Reads the player count from the first argument, clamped to 1 to 4 with a default of 1, and
 * builds the scene. It then reads standard input a line at a time: "frames N" runs N engine frames
 * and prints each player's state, and any other line sets an input action's value.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// Starts the game with 1 to 4 players, then reads a command a line from standard input.
int count = args.Length > 0 && int.TryParse(args[0], out var n) ? Math.Clamp(n, 1, 4) : 1;
var scene = GameScene.Load(count);
const string usage = "usage: [P] ACTION X [Y] (move 0 1, look 5 0, interact 1, slide 1, pause 1) | frames N";
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    if (words.Length == 2 && words[0] == "frames" && int.TryParse(words[1], out var frames) && frames >= 0)
    {
        Engine.Frame(frames);
        foreach (var player in scene.players)
        {
            Console.WriteLine(player.name + ": position " + player.transform.position + ", health " +
                              player.health + ", combo " + player.d.counter.text);
            Console.WriteLine(player.d.console.text);
        }
        continue;
    }

    // When the first word is not a number, p stays 0 and the command goes to player 0. For
    // example, "2 move 0 1" sets player 2's move to (0, 1), and "look 5" sets player 0's look to
    // (5, 0).
    bool numbered = int.TryParse(words[0], out var p);
    var rest = words.Skip(numbered ? 1 : 0).ToArray();
    var values = rest.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : float.NaN).ToArray();
    if (p < 0 || p >= scene.players.Length || rest.Length < 2 || rest.Length > 3 || values.Any(float.IsNaN))
    {
        Console.WriteLine(usage);
        continue;
    }
    scene.players[p].pI.actions[rest[0]].Set(values[0], values.Length > 1 ? values[1] : 0);
}
