// The host's input and screen: runs one command line (DESIGN.md lists them) against the running
// scene and prints what a player would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>Runs one command; "wait" steps the frames at once. Returns what it prints.</summary>
    public static string Run(string line)
    {
        // Splits on single spaces and drops empty entries, so repeated spaces never produce empty
        // words; a blank or all-space line prints nothing.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return string.Empty;
        // Parses with the invariant culture so "0.5" reads the same on every locale; a missing
        // word throws IndexOutOfRangeException and a malformed number throws FormatException, and
        // neither is caught here.
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words[0])
        {
            case "wait":
                // Converts seconds to whole frames and steps them all before returning, stopping
                // early if a quit is requested; for example, with a frame time of 0.02 s, "wait
                // 0.5" steps 25 frames.
                for (int frames = (int)Math.Round(Number(1) / Engine.FrameTime); frames > 0 && !Engine.QuitRequested; frames--) Engine.Step();
                return string.Empty;
            case "click":
                // Rejoins every word after "click", so names containing spaces such as "Main
                // Camera" still match.
                return Guarded(() => Click(string.Join(" ", words.Skip(1))));
            case "slide":
                // The slider is looked up outside Guarded so that a missing one is reported; only
                // setting the value is guarded, because the change can reach listeners that throw.
                var slider = Find<Slider>(words[1]);
                if (slider is null) return "no slider " + words[1] + "\n";
                return Guarded(() =>
                {
                    slider.value = Number(2);
                    return string.Empty;
                });
            case "key":
                // Matches the key name case-insensitively, so "space" finds KeyCode.Space; an
                // unknown name throws and is not caught.
                Input.PressKey(Enum.Parse<KeyCode>(words[1], true));
                return string.Empty;
            case "touch":
            // "touch" and "drag" both send a position through the same Input.Touch call.
            case "drag":
                Input.Touch(Number(1), Number(2));
                return string.Empty;
            case "release":
                Input.Release();
                return string.Empty;
            case "net":
                // Any word other than exactly "on" turns the network off.
                Application.internetReachability = words[1] == "on" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
                return string.Empty;
            case "show":
                return Show();
            case "quit":
                Application.Quit();
                return string.Empty;
            default:
                return "unknown command: " + line + "\n";
        }
    }

    /// <summary>Runs a listener as the event system does: an exception is logged and the game goes on.</summary>
    static string Guarded(Func<string> input)
    {
        try
        {
            return input();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }

    /// <summary>
    /// Scene buttons take priority; only when no visible, enabled Button matches is the
    /// immediate-mode GUI checked, where entries are listed with the path in brackets, as in
    /// "[Play]".
    /// </summary>
    static string Click(string path)
    {
        var button = Find<Button>(path);
        if (button is not null)
        {
            button.onClick.Invoke();
            return string.Empty;
        }
        if (GUI.Shown.Contains("[" + path + "]"))
        {
            GUI.Click(path);
            return string.Empty;
        }
        return "no button " + path + "\n";
    }

    static IEnumerable<GameObject> Roots() => Engine.SceneObjects().Where(g => g.transform.parent is null);

    /// <summary>
    /// Root objects count as siblings of every other root object; otherwise the siblings are the
    /// parent's children, taken by enumerating its Transform.
    /// </summary>
    static IEnumerable<GameObject> Siblings(GameObject go)
        => go.transform.parent is null ? Roots() : go.transform.parent.Cast<Transform>().Select(t => t.gameObject);

    /// <summary>The object's name, with its place among its siblings when they share it.</summary>
    static string Segment(GameObject go)
    {
        // The index is the position among all siblings, not only among those sharing the name: for
        // siblings A, B, B the second B becomes "B#2".
        var same = Siblings(go).ToList();
        return same.Count(g => g.name == go.name) > 1 ? go.name + "#" + same.IndexOf(go) : go.name;
    }

    /// <summary>
    /// Builds the path by recursing up to the root and joining the segments with "/", for example
    /// "Menu/ExitGame/Yes".
    /// </summary>
    public static string PathOf(GameObject go)
        => go.transform.parent is null ? Segment(go) : PathOf(go.transform.parent.gameObject) + "/" + Segment(go);

    static bool Visible(GameObject go)
    {
        if (!go.activeInHierarchy) return false;
        // A zero x or y scale anywhere up the chain hides the object; panels such as the daily
        // reward and the tutorial are hidden this way instead of being deactivated.
        for (var t = go.transform; t is not null; t = t.parent)
        {
            if (t.localScale.x == 0 || t.localScale.y == 0) return false;
        }
        // The SceneUI enum name is compared with root object names, so screen roots must be named
        // exactly like its members.
        var screen = Singleton<GameController>.Instance.sceneUI.ToString();
        var root = go.transform;
        while (root.parent is not null) root = root.parent;
        // Roots that are not screens, such as Notify or BlockBar, stay visible on every screen; a
        // screen's children show only while that screen is current.
        return !SceneBuilder.Screens.Contains(root.name) || root.name == screen;
    }

    /// <summary>The visible, enabled component whose object's path ends with path.</summary>
    public static T Find<T>(string path) where T : Behaviour
    {
        var segments = path.Split('/');
        return Engine.SceneObjects().Where(Visible).Select(g => g.GetComponent<T>())
            .FirstOrDefault(c => c is not null && c.enabled && EndsWith(c.gameObject, segments));
    }

    static bool EndsWith(GameObject go, string[] segments)
    {
        // Walks the segments from last to first while climbing parents; the path only has to match
        // a suffix, and running out of ancestors fails the match.
        for (int i = segments.Length - 1; i >= 0; i--, go = go.transform.parent?.gameObject)
        {
            // Each segment may be either the plain name or the "name#index" form that Segment
            // produces.
            if (go is null || (segments[i] != go.name && segments[i] != Segment(go))) return false;
        }
        return true;
    }

    public static string Show()
    {
        var text = new StringBuilder();
        text.AppendLine("screen: " + Singleton<GameController>.Instance.sceneUI);
        var shown = Engine.SceneObjects().Where(Visible).ToList();
        foreach (var go in shown)
        {
            var label = go.GetComponent<Text>();
            // Newlines are flattened to spaces so that each label stays on one output line.
            if (label is not null && label.enabled && label.text.Length > 0) text.AppendLine("  " + PathOf(go) + ": " + label.text.Replace("\n", " "));
            var image = go.GetComponent<Image>();
            if (image is not null && image.enabled && image.sprite is not null) text.AppendLine("  " + PathOf(go) + " <" + image.sprite.name + ">");
        }
        var buttons = shown.Where(g => g.GetComponent<Button>() is Button b && b.enabled).Select(PathOf);
        text.AppendLine("buttons: " + string.Join(", ", buttons));
        if (Singleton<GameController>.Instance.sceneUI == SceneUI.Game)
        {
            var bar = Singleton<PianoController>.Instance.BlockBarObj;
            // A note is recognised either by the "Node" tag or by a big or mini note controller.
            var notes = shown.Where(g => g.tag == "Node" || g.GetComponent<NodeBigController>() is not null || g.GetComponent<NodeMiniController>() is not null);
            // Uses the invariant culture so decimals print with a dot; the bar's x prints as NaN
            // while the bar object is inactive.
            text.AppendLine(string.Format(CultureInfo.InvariantCulture, "round: {0} bar {1:0.00}, notes {2}", Singleton<PianoController>.Instance.gameState,
                bar.activeSelf ? bar.transform.position.x : float.NaN, string.Join(" ", notes.Select(n => n.transform.position))));
        }
        // The gui line appears only when the immediate-mode GUI has something on screen.
        if (GUI.Shown.Count > 0) text.AppendLine("gui: " + string.Join(" ", GUI.Shown));
        return text.ToString();
    }
}
