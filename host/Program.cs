// The host: does the Unity player's part. It registers the build scenes, starts at scene 0 (or the
// scene named on the command line), runs frames of 1/60 s and feeds input from typed lines.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        // Scenes are registered before Boot picks one by the first command-line argument, or by
        // "0" when none is given.
        Scenes.Register();
        Engine.Boot(args.Length > 0 ? args[0] : "0");
        // One Engine.Step runs before the prompt, so the first typed command meets a scene that
        // has already had a frame.
        Engine.Step();
        Console.WriteLine("Commands: wait N, hold KEY, release KEY, tap KEY, mouse X Y, click, press NAME [N], set NAME VALUE, screen, quit");
        string line;
        // Input ends at end of stream, where ReadLine gives null, or at "quit" after trimming.
        // Blank lines and lines starting with "#" are skipped, so a piped script can carry its own
        // notes.
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "quit") break;
            if (line.Length == 0 || line.StartsWith("#")) continue;
            string reply = Run(line);
            if (reply != null) Console.WriteLine(reply);
        }
    }

    // Carries out one typed command; returns what to print, or null.
    public static string Run(string line)
    {
        // Splits at the first space only, so "press Start Game 2" gives the word "press" and the
        // argument "Start Game 2". The command word is matched case-sensitively.
        string[] words = line.Split(' ', 2);
        string arg = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "wait":
                // A negative count is refused. Zero passes through to Engine.Step(0).
                if (!int.TryParse(arg, out int frames) || frames < 0) return "wait takes a number of frames";
                Engine.Step(frames);
                return null;
            case "hold":
            case "release":
            case "tap":
                // Enum.TryParse also accepts a bare number such as "65", even one naming no
                // defined key, so an all-digit argument is refused separately. Names match without
                // regard to case, so "space" and "Space" both work.
                if (!Enum.TryParse(arg, true, out KeyCode key) || int.TryParse(arg, out _)) return "no key named " + arg;
                // hold and tap set the key down and release sets it up. tap keeps it down across
                // one Engine.Step call and then lets it go.
                Input.SetKey(key, words[0] != "release");
                if (words[0] == "tap") { Engine.Step(); Input.SetKey(key, false); }
                return null;
            case "mouse":
                string[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // Both numbers are read with the invariant culture, so the decimal mark is always
                // ".", as in "mouse 640 360.5". Moving the mouse runs no frame.
                if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                    || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
                    return "mouse takes X Y in pixels";
                Input.SetMousePosition(new Vector3(x, y, 0f));
                return null;
            case "click":
                // Button 0 is down for exactly one Engine.Step call, with the press before it and
                // the release after it.
                Input.SetMouseButton(0, true);
                Engine.Step();
                Input.SetMouseButton(0, false);
                return null;
            case "press":
                // The last word counts as an index only if it parses as an int and text comes
                // before it. "press Start 2" calls HostPress("Start", 2), while "press Start Game"
                // or "press 2" passes the whole argument.
                int last = arg.LastIndexOf(' ');
                if (last > 0 && int.TryParse(arg.Substring(last + 1), out int nth)) return EventSystem.HostPress(arg.Substring(0, last).Trim(), nth);
                return EventSystem.HostPress(arg);
            case "set":
                // The value is the last word and the name is everything before it, so names may
                // hold spaces and values may not. "set Music Volume 0.5" gives the name "Music
                // Volume" and the value "0.5".
                int space = arg.LastIndexOf(' ');
                if (space < 0) return "set takes NAME VALUE";
                return EventSystem.HostSet(arg.Substring(0, space), arg.Substring(space + 1));
            case "screen":
                return Screen();
            default:
                return "unknown command: " + words[0];
        }
    }

    // What the screen shows, as text: each active canvas by sortingOrder with its visible texts,
    // buttons, toggles, sliders and images, then each visible sprite.
    public static string Screen()
    {
        var scene = SceneManager.GetActiveScene();
        var sb = new StringBuilder();
        sb.AppendLine("Scene " + scene.name + " (" + scene.buildIndex + ")" + (Time.timeScale == 0f ? ", paused" : ""));
        // Only root canvases are listed, because GetComponentsInParent returns just the canvas
        // itself when no parent holds a Canvas. Nested canvases show up while their root's
        // children are walked. The list runs in ascending sortingOrder, so an order-100 canvas
        // prints after an order-0 one.
        var canvases = UnityEngine.Object.FindObjectsByType<Canvas>(FindObjectsSortMode.None)
            .Where(c => c.enabled && c.GetComponentsInParent<Canvas>().Length == 1).OrderBy(c => c.sortingOrder).ToList();
        foreach (var canvas in canvases)
        {
            sb.AppendLine("Canvas " + canvas.name + " (order " + canvas.sortingOrder + ")");
            var images = new System.Collections.Generic.List<string>();
            foreach (var t in canvas.GetComponentsInChildren<Transform>())
            {
                var go = t.gameObject;
                if (!Visible(go)) continue;
                var button = go.GetComponent<Button>();
                var toggle = go.GetComponent<Toggle>();
                var slider = go.GetComponent<Slider>();
                var dropdown = go.GetComponent<TMP_Dropdown>();
                var text = go.GetComponent<Text>();
                var tmp = go.GetComponent<TMP_Text>();
                var image = go.GetComponent<Image>();
                // Each object reports at most one control, checked as button, then toggle, slider
                // and dropdown. Texts and images are checked on their own, so a button's Image is
                // also listed under images and its label child adds a quoted line.
                if (button != null && button.enabled) sb.AppendLine("  [" + go.name + "]" + (button.interactable ? "" : " (not interactable)"));
                else if (toggle != null && toggle.enabled) sb.AppendLine("  [" + go.name + "] " + (toggle.isOn ? "on" : "off"));
                else if (slider != null && slider.enabled) sb.AppendLine("  <" + go.name + "> " + slider.value.ToString("0.##", CultureInfo.InvariantCulture) + " of " + slider.minValue + ".." + slider.maxValue);
                else if (dropdown != null && dropdown.enabled) sb.AppendLine("  {" + go.name + "} " + dropdown.value);
                // Line breaks become " / " to keep each text on one line. Only legacy Text is
                // hidden by zero alpha; TMP_Text alpha is not checked.
                if (text != null && text.enabled && text.color.a > 0f && !string.IsNullOrEmpty(text.text)) sb.AppendLine("  \"" + text.text.Replace("\n", " / ") + "\"");
                if (tmp != null && tmp.enabled && !string.IsNullOrEmpty(tmp.text)) sb.AppendLine("  \"" + tmp.text.Replace("\n", " / ") + "\"");
                if (image != null && image.enabled && image.color.a > 0f) images.Add(go.name);
            }
            if (images.Count > 0)
                sb.AppendLine("  images: " + string.Join(", ", images.GroupBy(n => n).Select(g => g.Count() > 1 ? g.Key + " x" + g.Count() : g.Key)));
        }
        // Sprites pass no Visible check; a renderer with no sprite or zero alpha is skipped.
        // Positions are world coordinates with two decimals.
        var sprites = UnityEngine.Object.FindObjectsByType<SpriteRenderer>(FindObjectsSortMode.None)
            .Where(r => r.enabled && r.sprite != null && r.color.a > 0f).ToList();
        if (sprites.Count > 0) sb.AppendLine("Sprites");
        foreach (var r in sprites)
        {
            var p = r.transform.position;
            sb.AppendLine("  " + r.name + " (" + p.x.ToString("0.00", CultureInfo.InvariantCulture) + ", " + p.y.ToString("0.00", CultureInfo.InvariantCulture) + ")");
        }
        // TrimEnd drops the last newline, so Main's WriteLine adds no blank line.
        return sb.ToString().TrimEnd();
    }

    /// <summary>
    /// The walk starts at the object itself and goes outward. A group at alpha 0 anywhere on the
    /// way hides the object, and a group with ignoreParentGroups ends the walk, so groups above it
    /// don't count.
    /// </summary>
    static bool Visible(GameObject go)
    {
        if (!go.activeInHierarchy) return false;
        foreach (var group in go.GetComponentsInParent<CanvasGroup>())
        {
            if (group.alpha <= 0f) return false;
            if (group.ignoreParentGroups) break;
        }
        return true;
    }
}
