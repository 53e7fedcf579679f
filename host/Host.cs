// The host does Unity's part: loads a scene, runs its steps at 50 a second of real time and feeds
// the input typed on standard input, one command a line (README.md lists them).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

/// <summary>
/// Runs a scene outside Unity and drives it from standard input. Main checks its arguments, and
/// Start resets the Engine, points persistentDataPath at the data folder, installs a scene builder
/// that prints the name and then calls Scenes.Build, loads the scene and sets the frame schedule.
/// Run splits each line into words, skips blanks and '#' lines, and hands the words to Command,
/// which dispatches on the first word; an exception is printed and reading goes on. Frame and Start
/// share clock and nextStep, so Start must run before any frames command. At end of input Quit
/// broadcasts OnApplicationQuit, then the process exits.
/// </summary>
public static class Host
{
    /// <summary>
    /// Started once when the class is first used; only differences between its readings matter.
    /// </summary>
    static Stopwatch clock = Stopwatch.StartNew();
    /// <summary>
    /// Time on clock, in milliseconds, when the next step is due; Frame moves it on by 20 per step.
    /// </summary>
    static double nextStep;

    public static int Main(string[] args)
    {
        // Both the scene and the data folder are required; exit code 2 reports bad usage.
        if (args.Length < 2)
        {
            Console.WriteLine("usage: Host SCENE DATA_FOLDER   (SCENE: Menu, ServerList or Game)");
            return 2;
        }
        Start(args[0], args[1]);
        string line;
        while ((line = Console.ReadLine()) != null) Run(line);
        Quit();
        // Ends the process at once with code 0, whatever threads are still running.
        Environment.Exit(0);
        return 0;
    }

    public static void Start(string scene, string dataFolder)
    {
        Engine.Reset();
        Application.persistentDataPath = dataFolder;
        // The name is printed before the build, so every load made through Engine's scene builder
        // shows in the output.
        Engine.SceneBuilder = name => { Console.WriteLine("Loading scene " + name); Scenes.Build(name); };
        Engine.LoadScene(scene);
        // Starting the schedule at the current time makes the first frame wait about 20 ms instead
        // of running a catch-up burst.
        nextStep = clock.Elapsed.TotalMilliseconds;
    }

    // The end of the program: OnApplicationQuit to every object.
    public static void Quit()
    {
        Engine.Broadcast("OnApplicationQuit");
    }

    public static void Run(string line)
    {
        List<string> words = Split(line);
        if (words.Count == 0 || words[0].StartsWith("#")) return;
        // A missing word, a parse error or an unknown object throws; it is printed as one line and
        // the next command is read.
        try
        {
            Command(words);
        }
        catch (Exception e)
        {
            Console.WriteLine("Command failed: " + line + ": " + e.Message);
        }
    }

    static void Command(List<string> w)
    {
        // The word "down" in third place presses; anything else, or no third word, releases. For
        // example "key W down" presses W and "key W" releases it.
        bool down = w.Count > 2 && w[2] == "down";
        switch (w[0])
        {
            case "frames":
                // Runs N steps; zero or a negative count runs none.
                for (int i = int.Parse(w[1]); i > 0; i--) Frame();
                break;
            case "key":
                // Key names are matched ignoring case, so "space" gives KeyCode.Space.
                Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true), down);
                break;
            case "mouse":
                Input.SetMouseButton(int.Parse(w[1]), down);
                break;
            case "look":
                // InvariantCulture makes "0.5" parse the same in every locale.
                Input.SetAxis("Mouse X", float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture));
                Input.SetAxis("Mouse Y", float.Parse(w[2], System.Globalization.CultureInfo.InvariantCulture));
                break;
            case "touch":
                GUITexture button = Find(w[1]).GetComponent<GUITexture>();
                Rect r = button.pixelInset;
                // The touch id is the absolute hash of the button's name, so pressing and
                // releasing one button in a run use the same id. The position is the middle of
                // pixelInset: Shoot at (200, 0, 100, 100) is touched at (250, 50).
                Input.SetTouch(Math.Abs(w[1].GetHashCode()), new Vector2(r.x + r.width / 2, r.y + r.height / 2), down);
                break;
            case "click":
                Engine.StartDue();
                // A third word "right" makes the click a right button (-2); otherwise it is -1.
                UICamera.currentTouchID = w.Count > 2 && w[2] == "right" ? -2 : -1;
                // OnClick goes to every component of the object through Engine.Call.
                foreach (Component c in Find(w[1]).GetComponents()) Engine.Call(c, "OnClick");
                break;
            case "send":
                Engine.StartDue();
                // The optional fourth word is the message's argument; without it null is passed.
                Find(w[1]).SendMessage(w[2], w.Count > 3 ? w[3] : null);
                break;
            case "set":
                // Takes the form set OBJECT Component.member VALUE.
                Set(Find(w[1]), w[2], w[3]);
                break;
            case "pref":
                PlayerPrefs.SetString(w[1], w[2]);
                break;
            case "show":
                List<GameObject> all = Engine.FindAll(w[1]);
                // When nothing matches, Find throws an error naming the scene, and Run prints it.
                if (all.Count == 0) Find(w[1]); // says that there is none
                all.ForEach(Show);
                break;
            default:
                Console.WriteLine("Unknown command: " + w[0]);
                break;
        }
    }

    // One step, then a wait until the next fiftieth of a second.
    static void Frame()
    {
        Engine.Step();
        // The schedule advances 20 ms a step but never lags the clock by more than 100 ms. After a
        // 500 ms stall nextStep becomes now - 100, so about five steps run without sleeping
        // instead of twenty-five.
        nextStep = Math.Max(nextStep + 20, clock.Elapsed.TotalMilliseconds - 100);
        double wait = nextStep - clock.Elapsed.TotalMilliseconds;
        // A step that overran its slot gets no sleep.
        if (wait > 0) Thread.Sleep(TimeSpan.FromMilliseconds(wait));
    }

    // Transform's derived values, left out of show.
    static readonly string[] Hidden = { "root", "forward", "up", "right", "eulerAngles", "localRotation", "localScale" };

    static GameObject Find(string name)
    {
        GameObject go = GameObject.Find(name);
        if (go == null) throw new ArgumentException("no active object named " + name + " in scene " + Engine.LoadedScene);
        return go;
    }

    static void Set(GameObject go, string componentField, string value)
    {
        string[] parts = componentField.Split('.');
        // The type name must match exactly, without namespace; First throws when no component
        // matches.
        Component c = go.GetComponents().First(x => x.GetType().Name == parts[0]);
        // A public field is tried first, then a public property of the same name; a name that is
        // neither leaves property null, and the SetValue call throws into Run.
        FieldInfo field = c.GetType().GetField(parts[1]);
        if (field != null)
        {
            field.SetValue(c, Engine.Convert(value, field.FieldType));
            return;
        }
        PropertyInfo property = c.GetType().GetProperty(parts[1]);
        property.SetValue(c, Engine.Convert(value, property.PropertyType));
    }

    // Each component with its public fields and properties.
    static void Show(GameObject go)
    {
        Console.WriteLine(go.name + (go.activeSelf ? "" : " (inactive)") + " tag " + go.tag);
        foreach (Component c in go.GetComponents())
        {
            List<string> values = new List<string>();
            // Walks from the component's own type up to, but not including, Component.
            // DeclaredOnly lists each member once, at the level that declares it.
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly;
                foreach (FieldInfo f in t.GetFields(flags)) values.Add(f.Name + "=" + Format(f.GetValue(c)));
                foreach (PropertyInfo p in t.GetProperties(flags))
                {
                    // Indexers and the Hidden Transform values are skipped; a getter that throws
                    // is left out of the line.
                    if (p.GetIndexParameters().Length > 0 || Hidden.Contains(p.Name)) continue;
                    try { values.Add(p.Name + "=" + Format(p.GetValue(c))); }
                    catch (Exception) { }
                }
            }
            Console.WriteLine("  " + c.GetType().Name + ": " + string.Join(", ", values));
        }
    }

    static string Format(object value)
    {
        // Rotations print as Euler angles.
        if (value is Quaternion q) return q.eulerAngles.ToString();
        // A destroyed Unity object tests false and prints as null.
        if (value is UnityEngine.Object o) return o ? o.ToString() : "null";
        if (value is string s) return "\"" + s + "\"";
        // Dictionaries show only their count; other collections show at most 16 items, each
        // formatted by this same method.
        if (value is IDictionary d) return "{" + d.Count + " entries}";
        if (value is IEnumerable e) return "[" + string.Join(", ", e.Cast<object>().Take(16).Select(Format)) + "]";
        // A struct that keeps ValueType's own ToString prints its public fields in parentheses, so
        // a struct with fields 1 and 2 prints "(1 2)".
        if (value != null && value.GetType().GetMethod("ToString", Type.EmptyTypes).DeclaringType == typeof(ValueType))
            return "(" + string.Join(" ", value.GetType().GetFields().Select(f => Format(f.GetValue(value)))) + ")";
        return value == null ? "null" : value.ToString();
    }

    static List<string> Split(string line)
    {
        List<string> words = new List<string>();
        // A quoted word keeps its spaces and loses its quotes: send Player "a b" gives send,
        // Player and a b. "" gives an empty word.
        foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(line, "\"([^\"]*)\"|(\\S+)"))
            words.Add(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value);
        return words;
    }
}
