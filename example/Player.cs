// The player: does the Unity player's part here. It starts a scene, runs the frame loop, turns typed
// commands into taps and keys, and prints the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Player {
    /// <summary>A new start of the player: a debug or Amazon build, PlayerPrefs in the given file (null: in memory).</summary>
    public static void Start(string scene, bool debug, bool amazon, string prefsFile) {
        Engine.Reset();
        UnityEngine.Debug.isDebugBuild = debug;
        ChartboostSDK.CBSettings.amazonBuild = amazon;
        PlayerPrefs.UseFile(prefsFile);
        // Scenes.Register hands the engine a builder for each scene name, and StartWith then looks
        // the name up, so registering must come first.
        Scenes.Register();
        Engine.StartWith(scene);
    }

    /// <summary>Runs one command (at least one frame); false once the application quits.</summary>
    public static bool Run(string line) {
        // The first word is the command and the trimmed rest is its argument: "click  PlayButton "
        // gives command "click" and arg "PlayButton", while a line with no space, such as
        // "screen", gives an empty arg.
        line = line.Trim();
        int space = line.IndexOf(' ');
        string command = space < 0 ? line : line.Substring(0, space);
        string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
        switch (command) {
        case "click":
            // The text is tried as a scene object's name or path first; only when no object is
            // found is it handed to Engine.TapLabel, and a false result there means nothing took
            // the tap.
            GameObject target = GameObject.Find(arg);
            if (target != null) {
                Engine.Tap(target);
            } else if (!Engine.TapLabel(arg)) {
                Console.WriteLine("nothing named '" + arg + "' to click");
                // A command that does nothing still runs one frame, so every call to Run advances
                // time at least once.
                Engine.Frame();
            }
            break;
        case "key":
            // Enum.TryParse matches the name case-sensitively here, so "escape" is refused; only
            // the two listed keys reach Engine.Key.
            if (Enum.TryParse(arg, out KeyCode key) && (key == KeyCode.Escape || key == KeyCode.Menu)) {
                Engine.Key(key);
            } else {
                Console.WriteLine("keys: Escape, Menu");
                Engine.Frame();
            }
            break;
        case "wait":
            // A number that fails to parse leaves seconds at 0, which still gives one frame.
            float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds);
            // The frame count is seconds divided by the frame step, rounded and at least 1: with a
            // step of 0.02, "wait 1" runs 50 frames and "wait 0.001" runs 1; the loop ends early
            // once a frame requests quit.
            for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds / Time.deltaTime)) && !Engine.quitRequested; i++) { Engine.Frame(); }
            break;
        case "screen":
            // A frame runs before printing, so even a screen command advances time by one frame.
            Engine.Frame();
            Console.Write(Screen());
            break;
        case "quit":
            // quit stops at once, without running a frame.
            return false;
        default:
            Console.WriteLine("commands: click NAME-OR-PATH, key Escape|Menu, wait SECONDS, screen, quit");
            Engine.Frame();
            break;
        }
        // Returns false once any frame of this command has asked the application to quit, which
        // ends Program's read loop.
        return !Engine.quitRequested;
    }

    /// <summary>What a player would see: the scene, its active screens and widgets, the OnGUI buttons, the tiles, the pictures.</summary>
    public static string Screen() {
        StringBuilder s = new StringBuilder();
        s.AppendLine("scene: " + Application.loadedLevelName);
        // Only active roots count; a root with a SplashScreen reports its sprite's alpha, and only
        // a root with a UIController goes on to list its children as screens.
        foreach (GameObject root in Engine.Roots.Where(r => r.activeInHierarchy)) {
            if (root.GetComponent<SplashScreen>() != null) { s.AppendLine("splash picture, alpha " + Number(root.GetComponent<SpriteRenderer>().color.a)); }
            if (root.GetComponent<UIController>() == null) { continue; }
            // Each active direct child of the UIController root is one screen; Widgets lists what
            // lies under it.
            foreach (Transform canvas in root.transform) {
                if (!canvas.gameObject.activeSelf) { continue; }
                s.AppendLine("screen " + canvas.name + ":");
                Animator panel = canvas.GetComponent<Animator>();
                // Reported as shown only while the Animator is exactly in ingameBottomPanelShow;
                // the hide and hidden states both read as hidden.
                if (panel != null) { s.AppendLine("  bottom panel " + (panel.GetCurrentAnimatorStateInfo(0).IsName("ingameBottomPanelShow") ? "shown" : "hidden")); }
                Widgets(canvas, s);
            }
        }
        foreach (string label in Engine.GuiLabels) { s.AppendLine("gui button \"" + label + "\""); }
        // Tiles are looked for only on root objects, and a tile counts only when it is visible and
        // active itself.
        foreach (Tile tile in Engine.Roots.Select(r => r.GetComponent<Tile>()).Where(t => t != null && t.isVisible && t.gameObject.activeSelf)) {
            Vector3 p = tile.logicalPosition;
            Color c = tile.renderer.material.color;
            s.AppendLine("tile " + tile.name + " at (" + p.x + "," + p.y + "," + p.z + ") face " + Picture(tile.renderer.material)
                + (tile.isFree ? " free" : " locked") + (tile.isSelected ? " selected" : "")
                + " tint " + (Same(c, Color.white) ? "white" : Same(c, tile.selectedColor) ? "selected" : Same(c, tile.lockedColor) ? "locked" : c.ToString()));
        }
        // ground and PS_Banner are found by name anywhere, so their lines appear only in scenes
        // that build them.
        GameObject ground = GameObject.Find("ground");
        if (ground != null) { s.AppendLine("ground picture " + Picture(ground.renderer.material)); }
        GameObject banner = GameObject.Find("PS_Banner");
        if (banner != null) { s.AppendLine("banner picture " + Picture(banner.renderer.material)); }
        return s.ToString();
    }

    /// <summary>
    /// Walks the children depth-first, skipping an inactive child together with its whole subtree;
    /// one object can give several lines, for example a star line and a text line.
    /// </summary>
    static void Widgets(Transform parent, StringBuilder s) {
        foreach (Transform child in parent) {
            GameObject go = child.gameObject;
            if (!go.activeSelf) { continue; }
            Button button = go.GetComponent<Button>();
            Toggle toggle = go.GetComponent<Toggle>();
            Slider slider = go.GetComponent<Slider>();
            Text text = go.GetComponent<Text>();
            HorizontalScrollSnap snap = go.GetComponent<HorizontalScrollSnap>();
            if (go.GetComponent<PlayStarLandSound>() != null) { s.AppendLine("  star " + go.name + (go.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("fall") ? " fallen" : " not fallen")); }
            if (snap != null) { s.AppendLine("  page " + snap.CurrentPage + " of " + snap.Pages); }
            // A button gives one line and its subtree is not walked, so its label Text is not
            // printed again as a text line; the label is the first Text found under it.
            if (button != null) {
                Text label = go.GetComponentInChildren<Text>();
                // Counts the Image components under the button; on a level button these are its
                // star images.
                int stars = go.GetComponentsInChildren<Image>().Length;
                s.AppendLine("  button " + go.name + " \"" + (label == null ? "" : label.text) + "\""
                    + (go.GetComponent<LevelButtonController>() != null ? " stars " + stars : "") + (Engine.Pressable(button) ? "" : " (not pressable)"));
                continue;
            }
            if (toggle != null) { s.AppendLine("  toggle " + go.name + (toggle.isOn ? " on" : " off")); }
            if (slider != null) {
                s.AppendLine("  slider " + go.name + " " + Number(slider.value) + " of " + Number(slider.maxValue)
                    + (slider.targetGraphic != null && !Same(slider.targetGraphic.color, Color.white) ? " (disabled colour)" : ""));
            }
            if (text != null && text.text.Length > 0) { s.AppendLine("  text " + go.name + " \"" + text.text + "\""); }
            Widgets(child, s);
        }
    }

    /// <summary>
    /// A missing material, or one without a main texture, prints as none.
    /// </summary>
    static string Picture(Material m) => m == null || m.mainTexture == null ? "none" : m.mainTexture.name;
    /// <summary>
    /// Prints at most two decimals in invariant culture: 0.456 prints as 0.46 and 1 prints as 1.
    /// </summary>
    static string Number(float f) => f.ToString("0.##", CultureInfo.InvariantCulture);
    /// <summary>
    /// Two colours count as the same when the summed red, green and blue differences stay under
    /// 0.01, and alpha is ignored; the selected tint (1, 0.9, 0.4) is 0.7 away from white.
    /// </summary>
    static bool Same(Color a, Color b) => Math.Abs(a.r - b.r) + Math.Abs(a.g - b.g) + Math.Abs(a.b - b.b) < 0.01f;
}
