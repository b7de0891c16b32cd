/*
 * Drives the game without a screen. Start registers both scene builders with EngineHost, loads
 * "menu" and settles, then Main reads console lines until input ends or "quit" arrives. Run turns
 * each line into a key press, a touch, NGUI messages, a popup change, a dialog answer or a wait,
 * then calls Settle, which advances frames until Busy finds nothing pending. Screen prints the
 * scene as text: the board, the visible labels, star and playing marks, the buttons Pressable
 * accepts and any rate dialog. All state lives in EngineHost and the game's objects, which these
 * methods only read and drive.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// The start: does Unity's part for the game's scripts and no more. It registers the scenes, loads
/// "menu", turns each typed command into input, runs frames until the board and the animations are
/// still, and prints what the screen shows.
/// </summary>
public static class Play
{
    /// <summary>
    /// Each frame advances game time by 1/30 s, so Settle's cap of 900 frames is 30 seconds and
    /// "wait 1" runs about 30 frames.
    /// </summary>
    public const float FrameTime = 1f / 30;
    /// <summary>
    /// The names serve both as key names for PressKey and as swipe arguments; a swipe scales the
    /// vector by 60, so "swipe left" moves the touch by (-60, 0).
    /// </summary>
    static readonly Dictionary<string, Vector2> directions = new Dictionary<string, Vector2>
    {
        { "up", new Vector2(0, 1) }, { "down", new Vector2(0, -1) }, { "left", new Vector2(-1, 0) }, { "right", new Vector2(1, 0) },
    };

    public static void Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        Start();
        Console.WriteLine(Screen());
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            // Run gives null once a command is carried out, and then the screen is printed; a
            // returned message is printed instead, and no frames ran for that line.
            Console.WriteLine(Run(line) ?? Screen());
        }
        EngineHost.Quit();
    }

    public static void Start()
    {
        EngineHost.Register("menu", Scenes.Menu);
        EngineHost.Register("main", Scenes.Main);
        EngineHost.Load("menu");
        Settle();
    }

    /// <summary>Runs one command and the frames after it; gives back null, or why the line can't be read.</summary>
    public static string Run(string line)
    {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string command = words.Length > 0 ? words[0] : "";
        GameObject target = words.Length > 1 ? Find(words[1]) : null;
        // For swipe, answer and wait, the second word is a direction, a result or seconds rather
        // than an object, so only the other commands fail when it names no active object.
        if (words.Length > 1 && target == null && command != "swipe" && command != "answer" && command != "wait")
        {
            return "no active object " + words[1];
        }
        if (directions.ContainsKey(command) && words.Length == 1)
        {
            Input.PressKey(command);
        }
        else if (command == "swipe" && words.Length == 2 && directions.ContainsKey(words[1]))
        {
            // One Moved touch, then one frame so the game reads it, then an Ended touch that is
            // left for Settle's frames.
            Input.AddTouch(TouchPhase.Moved, new Vector2(directions[words[1]].x * 60, directions[words[1]].y * 60));
            EngineHost.Frame(FrameTime);
            Input.AddTouch(TouchPhase.Ended, Vector2.zero);
        }
        else if (command == "click" && words.Length == 2)
        {
            if (Pressable(target)) target.SendMessage("OnClick");
        }
        else if (command == "drag" && words.Length == 4 && int.TryParse(words[2], out int x) && int.TryParse(words[3], out int y)
                 && Cell(x, y) != null)
        {
            if (!Pressable(target)) return Settle();
            // The steps follow NGUI's order: press, drag start, pointer moved to the cell's screen
            // point, one frame so scripts can read the pointer there, then drag end and release.
            target.SendMessage("OnPress", true);
            target.SendMessage("OnDragStart");
            Input.mousePosition = Camera.main.WorldToScreenPoint(Cell(x, y).transform.position);
            EngineHost.Frame(FrameTime);
            target.SendMessage("OnDragEnd");
            target.SendMessage("OnPress", false);
        }
        else if (command == "select" && words.Length > 2 && target.GetComponent<UIPopupList>() is UIPopupList popup
                 && popup.items.Contains(string.Join(" ", words.Skip(2))))
        {
            if (!Pressable(target)) return Settle();
            popup.value = string.Join(" ", words.Skip(2));
            UIPopupList.current = popup;
            EventDelegate.Execute(popup.onChange);
        }
        else if (command == "answer" && words.Length == 2 && AndroidRateUsPopUp.current != null
                 && Enum.TryParse(words[1], out AndroidDialogResult result) && Enum.IsDefined(typeof(AndroidDialogResult), result))
        {
            AndroidRateUsPopUp.current.Answer(result);
        }
        else if (command == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
        {
            // The number is parsed in invariant culture, so "0.5" reads the same everywhere; "wait
            // 0" runs no frame here, though Settle still runs at least one.
            for (float t = 0; t < seconds; t += FrameTime) EngineHost.Frame(FrameTime);
        }
        else
        {
            return "can't read: " + line.Trim();
        }
        return Settle();
    }

    /// <summary>Frames until no tile moves, no animation event waits and every new script has started.</summary>
    static string Settle()
    {
        // The frames == 0 test forces one frame even when nothing is busy; the cap of 900 ends a
        // scene that never goes still.
        for (int frames = 0; frames == 0 || (frames < 900 && Busy()); frames++) EngineHost.Frame(FrameTime);
        return null;
    }

    static bool Busy()
    {
        // Busy means some component is enabled but not yet started, a moving Square or an Animator
        // with a pending event is on an active object, or a UITweener is enabled whether or not
        // its object is active.
        return EngineHost.Objects().SelectMany(g => g.components).Any(c =>
            (c.enabledState && !c.started)
            || (c is Square square && square.status == Square.Status.Moving && c.gameObject.activeInHierarchy)
            || (c is Animator animator && animator.HasWaitingEvent && c.gameObject.activeInHierarchy)
            || (c is UITweener && c.enabledState));
    }

    static GameObject Find(string name)
    {
        return EngineHost.Objects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    /// <summary>
    /// NGUI sends the pointer's events only to an object with an enabled collider, a UIButton acts only
    /// while enabled, and an open panel's background catches what lies outside the panel.
    /// </summary>
    static bool Pressable(GameObject go)
    {
        var collider = go.GetComponent<BoxCollider>();
        var button = go.GetComponent<UIButton>();
        var panel = OpenPanel();
        // FindInParents checks the object first and then its parents, so the nearest
        // PanelBackground must be the top panel: with storePanel open, storeCloseButton passes and
        // menuButton does not.
        return collider != null && collider.enabled && (button == null || button.enabled)
            && (panel == null || NGUITools.FindInParents<PanelBackground>(go)?.gameObject == panel);
    }

    /// <summary>The open panel on top: the one nested deepest, or else the one made last.</summary>
    static GameObject OpenPanel()
    {
        // OrderBy keeps ties in their order, so LastOrDefault takes the last-made of the deepest
        // panels; panelRestored (depth 2, under storePanel) wins over panelWin (depth 1).
        return EngineHost.Objects().Where(g => g.activeInHierarchy && g.GetComponent<PanelBackground>() != null)
            .OrderBy(Depth).LastOrDefault();
    }

    static int Depth(GameObject go)
    {
        int depth = 0;
        for (var t = go.transform.parent; t != null; t = t.parent) depth++;
        return depth;
    }

    /// <summary>The background square of board cell x,y, counted from the bottom left.</summary>
    static Square Cell(int x, int y)
    {
        // Only the background cells under CreateSquareBg are searched, not the tiles; a coordinate
        // off the board gives null.
        return EngineHost.Objects().Select(g => g.GetComponent<CreateSquareBg>()).Where(bg => bg != null)
            .SelectMany(bg => bg.GetComponentsInChildren<Square>()).FirstOrDefault(s => s.x == x && s.y == y);
    }

    public static string Screen()
    {
        var screen = new StringBuilder("== " + Application.loadedLevelName + " ==\n");
        var objects = EngineHost.Objects().Where(g => g.activeInHierarchy).ToList();
        var game = objects.Select(g => g.GetComponent<GameController>()).FirstOrDefault(c => c != null);
        if (game != null)
        {
            var cells = new string[game.containerSize, game.containerSize];
            foreach (var square in game.container.GetComponentsInChildren<Square>())
            {
                // A negative value is a bomb, shown as B plus its countdown; any other value v
                // shows 2^(v+1), so 0 prints "2" and 10 prints "2048". Empty cells stay null and
                // print ".".
                cells[square.x, square.y] = square.value < 0 ? "B" + square.countDownBomb : ((int)Math.Pow(2, square.value + 1)).ToString();
            }
            // Rows run from the top y down to 0, so row 0 is printed last, at the bottom, matching
            // how Cell counts.
            for (int y = game.containerSize - 1; y >= 0; y--)
            {
                screen.AppendLine(string.Join(" ", Enumerable.Range(0, game.containerSize).Select(x => cells[x, y] ?? ".")));
            }
        }
        foreach (var go in objects)
        {
            var label = go.GetComponent<UILabel>();
            if (label != null && label.text != "" && Visible(go)) screen.AppendLine(go.name + ": " + label.text);
            var levelButton = go.GetComponent<LevelButton>();
            var stars = levelButton?.stars ?? go.GetComponent<PanelWin>()?.stars ?? go.GetComponent<TaskDesc>()?.stars;
            var marks = new List<string>();
            // A star counts as earned only when its color is exactly white, and the mark appears
            // only while the first star is active, e.g. "panelWin: stars 2/3".
            if (stars != null && stars.Length > 0 && stars[0].gameObject.activeInHierarchy)
            {
                marks.Add("stars " + stars.Count(s => s.color.Equals(Color.white)) + "/" + stars.Length);
            }
            if (levelButton != null && levelButton.playingSprite.activeSelf) marks.Add("playing");
            if (marks.Count > 0) screen.AppendLine(go.name + ": " + string.Join(", ", marks));
        }
        screen.AppendLine("buttons: " + string.Join(", ", objects.Where(Pressable).Select(g => g.name)));
        var dialog = AndroidRateUsPopUp.current;
        if (dialog != null)
        {
            screen.AppendLine("dialog: " + dialog.title + " | " + dialog.message + " | RATED=" + dialog.yes + " REMIND=" + dialog.later + " DECLINED=" + dialog.no);
        }
        return screen.ToString().TrimEnd('\n');
    }

    /// <summary>A widget faded out, or under one, is not seen.</summary>
    static bool Visible(GameObject go)
    {
        // The object and every ancestor are checked, so a label under a faded panel is hidden even
        // when its own alpha is 1.
        for (var t = go.transform; t != null; t = t.parent)
        {
            var widget = t.GetComponent<UIWidget>();
            if (widget != null && widget.color.a <= 0) return false;
        }
        return true;
    }
}
