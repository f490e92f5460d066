/*
 * Runs the game from the console. It loads the string table from stringresources.xml, builds the
 * table, runs one frame and prints a state line, then reads standard input until it ends. Each
 * line becomes a pattern with every number written as N and is matched to a mouse, power bar, wait
 * or sound command. A handled line is followed by one frame and a new state line; an unknown line
 * is reported and gets neither.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

// the host: builds the table, then plays one line of standard input at a time, a line an event
XMLLocalizedStringContainer strings;
using (FileStream file = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "stringresources.xml")))
{
    strings = (XMLLocalizedStringContainer)new XmlSerializer(typeof(XMLLocalizedStringContainer)).Deserialize(file);
}
// First throws if no node has the id, so a missing string stops the program; the English text is
// returned.
string Localized(string id) => strings.xmlLocalizedStringNodes.First(node => node.id == id).en;

Console.WriteLine(Localized("title"));
GhostBallController game = Table.Build();
GameController gameController = game.gameController;
Engine.Frame(Table.FRAME);
PrintState();

string line;
while ((line = Console.ReadLine()) != null)
{
    // numbers stand as N in the line's pattern
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // Invariant culture, so "2.5" parses the same on any locale; e.g. "move 120 340" gives the
    // pattern "move N N" and the numbers 120 and 340.
    float[] numbers = words.Where(IsNumber).Select(word => float.Parse(word, CultureInfo.InvariantCulture)).ToArray();
    switch (string.Join(" ", words.Select(word => IsNumber(word) ? "N" : word)))
    {
        case "down N N":
        case "move N N":
        case "up N N":
            // && binds before ||: down presses, up releases, and move keeps the current button
            // state, so a drag stays pressed.
            Input.SetMouse(numbers[0], numbers[1], words[0] == "down" || words[0] == "move" && Input.GetMouseButton(0));
            break;
        case "bar down":
            game.OnPowerbarDown();
            break;
        case "bar drag N":
            Input.SetMouse(Table.POWER_BAR_X, numbers[0], false);
            game.OnPowerBarDrag();
            break;
        case "bar up":
            game.OnPowerbarUp();
            break;
        case "wait N":
            // The FRAME taken off here is made up by the frame run after the switch.
            Table.Wait(numbers[0] - Table.FRAME);
            break;
        case "music":
            game.soundController.TurnOnOffMusic();
            break;
        case "sounds":
            game.soundController.TurnOnOffSounds();
            break;
        default:
            Console.WriteLine("unknown line, skipped: " + line);
            // continue skips both the frame and the state print.
            continue;
    }
    Engine.Frame(Table.FRAME);
    PrintState();
}

bool IsNumber(string word) => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out _);

void PrintState()
{
    // Indexed by PlayingMode, with -1 (no game) clamped to 0; 1 to 3 match GameController's mode
    // constants.
    string[] modes = { "game over", "aiming", "placing the cue ball", "shooting" };
    // Indexed by ball type plus one, so -1 (no group yet) reads none and BLACK_BALL (3) reads
    // black.
    string[] types = { "none", "cue", "full", "striped", "black" };
    string player = gameController.PlayerPlaying == GameController.PLAYER_HUMAN ? "you" : "computer";
    Vector3 cueBall = game.cueBall.transform.position;
    string lines = !game.lineRenderers.activeSelf ? "hidden" : game.cueBallLine.startColor.Equals(game.guideLinesColorWrongBall) ? "wrong ball" : "shown";
    string state = $"{player}: {modes[Math.Max(gameController.PlayingMode, 0)]} | cue ball {cueBall.x:F2} {cueBall.z:F2}"
        + $" | aim {(game.objectToHit != null ? game.objectToHit.name : "-")}, ghost ball {game.collisionCenter.x:F2} {game.collisionCenter.z:F2}, lines {lines}"
        + $" | you {types[gameController.PlayerBallType + 1]}, computer {types[gameController.AIBallType + 1]}"
        + $" | potted: you {game.propertiesManager.ballsPotted}, full {game.ballManager.pottedFullBalls.Count}, striped {game.ballManager.pottedStripedBalls.Count}"
        + $" | time {Math.Max(game.timeLeft, 0f):F1}";
    if (gameController.Winner != 0)
    {
        state += " | " + Localized(gameController.Winner == GameController.PLAYER_HUMAN ? "youwin" : "youlose");
    }
    Console.WriteLine(state);
}
