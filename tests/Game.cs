// Test helper: a fresh game in this process (empty PlayerPrefs, the scripts' static state as at a new
// start), driven through the player's commands; the printed log is kept for the assertions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game : IDisposable {
    /// <summary>
    /// Taken once, when the type is first used, so Dispose always restores the real console and
    /// never another game's writer.
    /// </summary>
    static readonly TextWriter console = Console.Out;
    readonly StringWriter log = new StringWriter();

    public Game(string scene = "splash", bool debug = false, bool amazon = false, string prefs = null, bool premium = false, int seed = 1) {
        Scenes.premiumVersion = premium;
        // Every static field of the game's types is reset, as at a new start. A collection gets a
        // fresh empty instance, a value type its default, and anything else null. Const and
        // readonly fields are kept, so the contents of a readonly collection carry over from one
        // game to the next. Open generic types are skipped because their static fields cannot be
        // set.
        foreach (Type type in typeof(GameController).Assembly.GetTypes().Concat(typeof(JSONObject).Assembly.GetTypes())) {
            if (type.IsGenericTypeDefinition || (type.Namespace ?? "").StartsWith("UnityEngine")) { continue; }
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
                Type t = f.FieldType;
                if (f.IsLiteral || f.IsInitOnly) { continue; }
                bool collection = (t.Namespace ?? "").StartsWith("System.Collections") && !t.IsAbstract;
                f.SetValue(null, collection || t.IsValueType ? Activator.CreateInstance(t) : null);
            }
        }
        // A fixed seed makes the deals repeat from run to run.
        UnityEngine.Random.seed = seed;
        Console.SetOut(log);
        Player.Start(scene, debug, amazon, prefs);
    }

    public string Log => log.ToString();

    /// <summary>Runs the commands; returns what they printed.</summary>
    public string Do(params string[] commands) {
        // The log's length before the commands, so only this call's output is returned.
        int from = log.GetStringBuilder().Length;
        foreach (string c in commands) { Player.Run(c); }
        return log.ToString().Substring(from);
    }

    /// <summary>From the splash to the first frames of a level.</summary>
    public string Level(int difficulty, int level) =>
        Do("wait 3", "click PlayButton", difficulty == 1 ? "click EasyButton" : "click HardButton", "click Level" + level, "wait 1");

    public static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    public static GameController Controller => Find<GameController>("GameController");
    public static List<Tile> Tiles => Engine.Roots.Select(r => r.GetComponent<Tile>()).Where(t => t != null && t.isVisible).ToList();

    public static Tile[] FreePair() {
        List<Tile> free = Tiles.Where(t => t.isFree).ToList();
        // The first matching pair wins; a != b keeps a tile from pairing with itself.
        foreach (Tile a in free) {
            foreach (Tile b in free) {
                if (a != b && a.isPairOf(b)) { return new[] { a, b }; }
            }
        }
        return null;
    }

    public string Remove(Tile[] pair) => Do("click " + pair[0].name, "click " + pair[1].name);

    /// <summary>Removes free pairs (re-dealing from the no-more-moves dialog) until the board is empty.</summary>
    public void ClearBoard() {
        // The guard stops after 100 rounds, so a board that never empties ends the loop instead of
        // spinning.
        for (int guard = 0; Tiles.Count > 0 && guard < 100; guard++) {
            Tile[] pair = FreePair();
            if (pair == null) { Do("click NoMoreMovesShuffleButton"); continue; }
            Remove(pair);
        }
        Do("wait 1");
    }

    public void Dispose() => Console.SetOut(console);
}

public static class Tools {
    /// <summary>On the first map (two rows of four), pairs each free end with a locked middle tile: no free pair left.</summary>
    public static void DealWithoutFreePair() {
        foreach (Tile t in Game.Tiles) {
            t.isJoker = false;
            // Columns 0 to 3 give "left" and the rest "right", plus the row: the tile at (1, 0)
            // gets "left0".
            t.textureIdentifier = t.textureClass = (t.logicalPosition.x < 4 ? "left" : "right") + t.logicalPosition.y;
        }
    }

    /// <summary>On the second map, hides every tile but the first top tile and the one beneath it: one free tile, no free pair.</summary>
    public static void LeaveOneStackedPair() {
        foreach (Tile t in Game.Tiles) {
            if (t.logicalPosition.x != 2 || t.logicalPosition.y != 0) { t.hide(); }
        }
    }

    /// <summary>Asks the ad rotator for the next interstitial, as a finished level does.</summary>
    public static string Show(Game g) {
        int from = g.Log.Length;
        AD_Manager.instance.Show();
        // One 0.02 s frame lets the ad output reach the log.
        g.Do("wait 0.02");
        return g.Log.Substring(from);
    }
}
