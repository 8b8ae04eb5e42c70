/*
 * Drives the app from a text script. Main registers the scene builders, boots MainMenu, then reads
 * standard input line by line and hands each action's space-split words to Act. Act dispatches to
 * reflective clicks, frame-by-frame swipes, key releases, timed runs, a text dump of the screen,
 * and lobby joins and drops. Click finds a component by its type name and invokes a method on it,
 * falling back to a button found by its object name. Show walks the scene objects and prints
 * panels, stats, pens and obstacles. An exception from any action is printed on one line and the
 * loop goes on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: registers the scene builders, loads MainMenu and plays the actions read from
/// standard input, one a line (see README): click, swipe, key, wait, show, join, drop, quit.
/// </summary>
public static class Program
{
    public static void Main()
    {
        // Both sets of builders are registered before Boot loads the first scene by its name.
        Scenes.Register();
        LobbyScenes.Register();
        EngineHost.Boot("MainMenu");
        string line;
        // The loop ends at end of input or as soon as EngineHost.QuitRequested turns true,
        // whichever comes first.
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0)
            {
                continue;
            }
            // Lines starting with "#" are echoed unchanged and skipped; actions are echoed with a
            // "> " prefix, so "click Pause" prints "> click Pause" ahead of its output.
            Console.WriteLine(line.StartsWith("#") ? line : "> " + line);
            if (line.StartsWith("#"))
            {
                continue;
            }
            try
            {
                // RemoveEmptyEntries lets several spaces separate words, so "wait  2" gives
                // ["wait", "2"]; a missing argument makes Act index past the array, and that
                // exception is reported by the catch below.
                Act(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e)
            {
                // MethodInfo.Invoke wraps a thrown exception in TargetInvocationException;
                // unwrapping it reports the real type and message raised by the invoked method.
                e = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                // Only the first stack frame is kept, so each error stays on one line; a null
                // stack trace gives an empty location.
                string at = (e.StackTrace ?? "").Split('\n')[0].Trim();
                Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message + " " + at);
            }
        }
        // When input runs out without a quit request, the application is still told to quit before
        // the closing line.
        if (!EngineHost.QuitRequested)
        {
            Application.Quit();
        }
        Console.WriteLine("(the app has quit)");
    }

    /// <summary>
    /// Dispatches on the first word. click and key advance one frame after acting, swipe and wait
    /// advance frames themselves, and show, join, drop and quit advance none.
    /// </summary>
    public static void Act(string[] a)
    {
        switch (a[0])
        {
            case "click":
                // An optional third word is passed as the method's single argument: "click
                // SetOpponentClick 2" calls SetOpponentClick(2) on UIController.
                Click(a[1], a.Length > 2 ? a[2] : null);
                EngineHost.Frame();
                break;
            case "swipe":
                // Words are start x, start y, end x, end y in world units, then an optional
                // duration in seconds that defaults to 0.1.
                Swipe(new Vector2(F(a[1]), F(a[2])), new Vector2(F(a[3]), F(a[4])), a.Length > 5 ? F(a[5]) : 0.1f);
                break;
            case "key":
                // The word must name a KeyCode member exactly (Enum.Parse here is case-sensitive);
                // only a key release is simulated.
                EngineHost.KeyUp((KeyCode)Enum.Parse(typeof(KeyCode), a[1]));
                EngineHost.Frame();
                break;
            case "wait":
                EngineHost.Run(F(a[1]));
                break;
            case "show":
                Show();
                break;
            case "join":
                LobbyScenes.Join(a[1], int.Parse(a[2]));
                break;
            case "drop":
                LobbyScenes.Drop(int.Parse(a[1]));
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                Console.WriteLine("error: unknown action '" + a[0] + "'");
                break;
        }
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same on any machine locale.
    /// </summary>
    static float F(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// What a button wired to COMPONENT.METHOD(ARG) does (UIController when no component is
    /// named); a button wired in code (the prompt's Yes/No) is pressed by its name.
    /// </summary>
    static void Click(string target, string arg)
    {
        // The last dot splits type from method: "LobbyTopPanel.ShowPanel" gives LobbyTopPanel and
        // ShowPanel; with no dot, dot is -1 and Substring(0) keeps the whole target as the method
        // name.
        int dot = target.LastIndexOf('.');
        string type = dot < 0 ? "UIController" : target.Substring(0, dot);
        string name = target.Substring(dot + 1);
        // Components on inactive objects are included, and the type is matched by its simple name
        // only.
        List<MonoBehaviour> found = EngineHost.SceneObjects().SelectMany(g => g.GetComponentsInChildren<MonoBehaviour>(true))
            .Where(c => c.GetType().Name == type).ToList();
        // An active component wins; an inactive one is used only when no active match exists, so
        // methods on hidden panels can still be called.
        MonoBehaviour comp = found.FirstOrDefault(c => c.gameObject.activeInHierarchy) ?? found.FirstOrDefault();
        // Overloads are told apart only by parameter count, zero without an argument and one with
        // it; the first public method matching name and count is taken.
        MethodInfo m = comp == null ? null : comp.GetType().GetMethods()
            .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == (arg == null ? 0 : 1));
        if (m != null)
        {
            // The text argument is converted to the parameter's type, so "2" becomes the int 2; a
            // failed conversion throws and is reported by Main.
            object[] args = arg == null ? null : new object[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
            m.Invoke(comp, args);
            return;
        }
        // Fallback for buttons wired in code, matched by the full target text or that text plus
        // the "(Clone)" suffix Unity gives instantiated copies; FindObjectsOfType returns active
        // objects only.
        Button b = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(x => x.name == target || x.name == target + "(Clone)");
        if (b == null)
        {
            // The suffix tells whether the method lookup failed because no component of that type
            // exists.
            throw new ArgumentException("nothing to click: " + target + (comp == null ? " (no " + type + " in the scene)" : ""));
        }
        b.onClick.Invoke();
    }

    /// <summary>Finger down at a, moved to b over the given time frame by frame, held a frame, lifted.</summary>
    static void Swipe(Vector2 a, Vector2 b, float seconds)
    {
        // Step count: with a frame time of 0.02 s, 0.1 s gives 5 steps; any duration under half a
        // frame rounds to 0 and is raised to 1.
        a = ToScreen(a);
        b = ToScreen(b);
        int steps = Math.Max(1, (int)Math.Round(seconds / EngineHost.FrameTime));
        // The pointer goes down at a and stays there for one frame before any movement.
        EngineHost.SetPointer(true, a);
        EngineHost.Frame();
        // Counting from 1 makes the first move already a step away from a and the last land
        // exactly on b.
        for (int i = 1; i <= steps; i++)
        {
            EngineHost.SetPointer(true, Vector2.Lerp(a, b, (float)i / steps));
            EngineHost.Frame();
        }
        // One extra frame holds the finger still at b before the release is reported there.
        EngineHost.Frame();
        EngineHost.SetPointer(false, b);
        EngineHost.Frame();
    }

    static Vector2 ToScreen(Vector2 world)
    {
        // BuildCommon's orthographic camera has size 5, which shows 10 units of height, the same
        // scale as the fallback below.
        if (Camera.main != null)
        {
            Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(world.x, world.y, 0));
            return new Vector2(p.x, p.y);
        }
        // No camera: the screen centre is the origin and the screen is 10 units high.
        return new Vector2(Screen.width / 2f, Screen.height / 2f) + world * (Screen.height / 10f);
    }

    /// <summary>What the screen shows: panels with their texts and buttons, stats, pens, obstacles.</summary>
    static void Show()
    {
        // Only active roots holding a Text or Button somewhere below them print as panel trees;
        // GetComponentInChildren without true skips inactive children.
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
        foreach (GameObject root in EngineHost.SceneObjects())
        {
            if (root.activeInHierarchy && (root.GetComponentInChildren<Text>() != null || root.GetComponentInChildren<Button>() != null))
            {
                ShowPanel(root.transform, "  ");
            }
        }
        // Stats come from StatsManager's static values; sound counts as on while the listener
        // volume is above zero.
        string line = "stats COINS " + StatsManager.COINS + " TROPHY " + StatsManager.TROPHY + " XP " + StatsManager.XP + " LEVEL " + StatsManager.LEVEL
            + ", sound " + (AudioListener.volume > 0 ? "on" : "off");
        UIController ui = UnityEngine.Object.FindObjectOfType<UIController>();
        if (ui != null)
        {
            line += ", xp text " + ui.xpText.text;
        }
        // Mode, opponent count and both selected pens are added only while a GameController
        // instance exists.
        if (GameController.instance != null)
        {
            line += "; mode " + GameController.GAMEMODE + ", opponents " + GameController.instance.opponentCount
                + ", pens " + GameController.instance.selectedPlayerPen + "/" + GameController.instance.selectedPlayerPen2;
        }
        Console.WriteLine(line);
        // Inactive objects are walked too, so pens out of play are still listed; obstacles print
        // only while active.
        foreach (Transform t in EngineHost.SceneObjects().SelectMany(g => g.GetComponentsInChildren<Transform>(true)))
        {
            GameObject go = t.gameObject;
            if (go.CompareTag("Player") || go.CompareTag("EnemyPen"))
            {
                // A pen is "in play" only when it is active itself and its collider is enabled; it
                // is "marked to play" only when, in addition, its "Selected" child is active.
                bool inPlay = go.activeSelf && go.GetComponent<Collider2D>().enabled;
                Transform selected = Child(t, "Selected");
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "pen {0} number {1} at ({2:0.00}, {3:0.00}) angle {4:0} {5}{6}",
                    go.name, go.GetComponentInChildren<TextMesh>(true).text, t.position.x, t.position.y, t.eulerAngles.z,
                    inPlay ? "in play" : "out", (selected != null && selected.gameObject.activeSelf && inPlay ? ", marked to play" : "") + (FBPicture(go) ? ", Facebook picture" : "")));
            }
            else if (go.activeInHierarchy && go.GetComponent<Obstacle>() != null)
            {
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "obstacle {0} at ({1:0.00}, {2:0.00})", go.name, t.position.x, t.position.y));
            }
        }
    }

    /// <summary>
    /// A panel (an object with no Text or Button of its own, and no Image unless it holds buttons)
    /// prints a line with its texts and buttons; panels inside it follow, indented. Inactive
    /// objects are not on screen.
    /// </summary>
    static void ShowPanel(Transform panel, string indent)
    {
        // Active children with no Text, no Button and either no Image or an Image holding a button
        // below are collected as sub-panels; every other active child is printed inline on this
        // panel's line.
        string line = indent + panel.name;
        List<Transform> panels = new List<Transform>();
        foreach (Transform t in panel)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                continue;
            }
            if (t.GetComponent<Text>() == null && t.GetComponent<Button>() == null && (t.GetComponent<Image>() == null || t.GetComponentInChildren<Button>() != null))
            {
                panels.Add(t);
                continue;
            }
            // Texts come only from active objects, each quoted and joined by spaces, such as
            // "\"0/50\"".
            string texts = string.Join(" ", t.GetComponentsInChildren<Text>().Select(x => "\"" + x.text + "\""));
            if (t.GetComponent<Button>() != null)
            {
                Transform lockImage = Child(t, "Lock");
                // A button prints as [name texts], with " locked" when its direct "Lock" child is
                // active itself, e.g. " [Pen3 locked]".
                line += " [" + t.name + (texts.Length > 0 ? " " + texts : "") + (lockImage != null && lockImage.gameObject.activeSelf ? " locked" : "") + "]";
            }
            else if (texts.Length > 0)
            {
                line += " " + t.name + "=" + texts;
            }
        }
        StretchUIContent strip = panel.GetComponent<StretchUIContent>();
        if (strip != null)
        {
            // The selection is read from GameController.instance, taking player 1's or player 2's
            // pen by uiControl.isPlayer1; that index picks one of the strip's eight power and spin
            // fill images.
            int pen = GameController.instance.uiControl.isPlayer1 ? GameController.instance.selectedPlayerPen : GameController.instance.selectedPlayerPen2;
            line += string.Format(CultureInfo.InvariantCulture, " selected Pen{0} power {1:0.00} spin {2:0.00}", pen, strip.pwrFills[pen].fillAmount, strip.spinFills[pen].fillAmount);
        }
        Console.WriteLine(line);
        // Sub-panels print after this panel's own line, depth first, each level indented two more
        // spaces.
        foreach (Transform t in panels)
        {
            ShowPanel(t, indent + "  ");
        }
    }

    static bool FBPicture(GameObject pen)
    {
        // True only when FBManager holds a user image and some sprite renderer on the pen,
        // inactive ones included, draws a sprite whose texture is that same Texture2D instance.
        Texture2D picture = FBManager.instance == null ? null : FBManager.instance.userImage;
        return picture != null && pen.GetComponentsInChildren<SpriteRenderer>(true).Any(r => r.sprite != null && r.sprite.texture == picture);
    }

    static Transform Child(Transform parent, string name)
    {
        // Searches direct children only and returns the first with the exact name, or null when
        // none matches.
        foreach (Transform t in parent)
        {
            if (t.name == name)
            {
                return t;
            }
        }
        return null;
    }
}
