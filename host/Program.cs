using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The start: builds the first scene and runs a script of player input against it, one command a line.
/// </summary>
public static class Host
{
    private const int DragSteps = 10;

    private static TextWriter _output;
    private static string _scene;

    public static int Main(string[] args)
    {
        return Run(args, null, Console.Out);
    }

    /// <summary>
    /// Runs the host with the command line arguments; the script comes from <paramref name="script"/> when given,
    /// else from the file named in the arguments, else from standard input. Everything printed goes to
    /// <paramref name="output"/> (standard output when null). Can be called repeatedly in one process.
    /// </summary>
    public static int Run(string[] args, TextReader script, TextWriter output = null)
    {
        _output = output ?? Console.Out;
        string edition = "Normal";
        string scene = null;
        string save = null;
        string scriptPath = null;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--edition": edition = args[++i]; break;
                case "--scene": scene = args[++i]; break;
                case "--save": save = args[++i]; break;
                default: scriptPath = args[i]; break;
            }
        }

        var gameEdition = (GameEdition)Enum.Parse(typeof(GameEdition), edition, true);
        Engine.Reset();
        Engine.Log = line => _output.WriteLine(line);
        Engine.PersistentDataPath = Path.GetFullPath(save ?? Path.Combine(RepoRoot(), ".save"));
        Directory.CreateDirectory(Engine.PersistentDataPath);
        SetEdition(gameEdition);
        Scenes.RegisterAll();
        if (scene == null)
        {
            scene = gameEdition == GameEdition.HourOfCode ? "HourOfCodeMainMenu" : "MainMenu";
        }
        _output.WriteLine("scene: " + scene);
        Engine.LoadScene(scene);
        _scene = Application.loadedLevelName;

        if (script == null)
        {
            script = scriptPath != null ? new StreamReader(scriptPath) : Console.In;
        }
        string line;
        while ((line = script.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            _output.WriteLine("> " + line);
            try
            {
                Execute(line);
            }
            catch (Exception e)
            {
                _output.WriteLine("error: " + e);
            }
        }
        _output.Flush();
        return 0;
    }

    /// <summary>
    /// The folder holding Game.sln, found by walking up from the program's folder.
    /// </summary>
    public static string RepoRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Game.sln")))
        {
            dir = dir.Parent;
        }
        return dir != null ? dir.FullName : Directory.GetCurrentDirectory();
    }

    /// <summary>
    /// Puts the edition in force before the first scene loads. The version components' static constructors set the
    /// edition once per process, so they are run first and the edition is then set for this run; LevelManager reads
    /// the edition into its folder path and level lists when first touched, so they are read again. Game statics a
    /// new process would start without are cleared too, so runs in one process start alike.
    /// </summary>
    private static void SetEdition(GameEdition edition)
    {
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(BoxIslandGameVersion).TypeHandle);
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(HourOfCodeGameVersion).TypeHandle);
        GameController.GameEdition = edition;
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
        var levelManager = typeof(LevelManager);
        levelManager.GetField("_boardsFolderPath", flags).SetValue(null, LevelManager.GENERATED_BOARDS_RESOURCE_PATH + edition + "/");
        levelManager.GetField("_levelEnvironments", flags).SetValue(null, null);
        levelManager.GetMethod("LoadLevelInfoFromFile", flags).Invoke(null, null);
        // Set by the editor's Start and by a world-map tap, and never cleared; a new process starts without them.
        LevelEditorController.IsInLevelEditor = false;
        GameController.LevelSelectedFromLevelScreen = -1;
    }

    private static void Execute(string line)
    {
        var parts = line.Split(new[] { ' ' }, 2);
        string command = parts[0];
        string rest = parts.Length > 1 ? parts[1].Trim() : "";
        switch (command)
        {
            case "wait":
                Run(ParseFloat(rest));
                return;
            case "key":
                // A chord: all keys down for a frame, then the last one released while the others are still
                // held (so Ctrl stays down when Z comes up), then the rest released.
                var keys = rest.Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k.Trim(), true)).ToArray();
                Engine.HoldKeys(keys);
                Step();
                if (keys.Length > 1)
                {
                    Engine.HoldKeys(keys.Take(keys.Length - 1).ToArray());
                    Step();
                }
                Step();
                return;
            case "prefs":
                PrintPrefs();
                return;
            case "dump":
                if (rest.Length == 0)
                {
                    foreach (var root in Engine.Roots())
                    {
                        Dump(root, 0);
                    }
                    return;
                }
                break;
        }

        string path = rest;
        string argument = null;
        if (command == "hold" || command == "drag" || command == "type" || command == "slide")
        {
            // Names may hold spaces ("Main Camera"): the path ends at the first space after which the rest
            // is a valid argument (for drag, a path that is found too).
            int at = rest.IndexOf(' ');
            while (at >= 0 && !(Find(rest.Substring(0, at)) != null && (command != "drag" || Find(rest.Substring(at + 1)) != null)))
            {
                at = rest.IndexOf(' ', at + 1);
            }
            if (at < 0)
            {
                at = rest.IndexOf(' ');
            }
            path = at < 0 ? rest : rest.Substring(0, at);
            argument = at < 0 ? "" : rest.Substring(at + 1);
        }
        var go = Find(path);
        if (go == null)
        {
            _output.WriteLine("not found: " + path);
            return;
        }

        switch (command)
        {
            case "click":
            {
                var point = ScreenPoint(go);
                EventSystem.PointerDown(point);
                Step();
                EventSystem.PointerUp(point);
                break;
            }
            case "hold":
            {
                var point = ScreenPoint(go);
                EventSystem.PointerDown(point);
                Run(ParseFloat(argument));
                EventSystem.PointerUp(point);
                break;
            }
            case "drag":
            {
                var target = Find(argument);
                if (target == null)
                {
                    _output.WriteLine("not found: " + argument);
                    return;
                }
                var from = ScreenPoint(go);
                var to = ScreenPoint(target);
                EventSystem.PointerDown(from);
                Step();
                for (int i = 1; i <= DragSteps; i++)
                {
                    // Onto a slot, as a player watching the block: a dragged block floats above the finger, and a
                    // slot moves down while a gap opens above it, so the finger heads for where the block's centre
                    // meets the slot now.
                    to = ScreenPoint(target);
                    var dragged = UnityEngine.Object.FindObjectsOfType<AToken>().FirstOrDefault(t => t.BeingDragged);
                    if (dragged != null && target.GetComponent<Placement>() != null)
                    {
                        to -= dragged.ClickOffset;
                    }
                    EventSystem.PointerMove(Vector2.Lerp(from, to, (float)i / DragSteps));
                    Step();
                }
                EventSystem.PointerUp(to);
                break;
            }
            case "type":
            {
                var field = go.GetComponent<InputField>();
                if (field == null)
                {
                    _output.WriteLine("not an input field: " + path);
                    return;
                }
                field.text = argument;
                break;
            }
            case "slide":
            {
                var slider = go.GetComponent<Slider>();
                if (slider == null)
                {
                    _output.WriteLine("not a slider: " + path);
                    return;
                }
                slider.value = ParseFloat(argument);
                break;
            }
            case "mouse":
                Engine.MouseDown(ScreenPoint(go));
                Step();
                break;
            case "print":
                _output.WriteLine(Describe(go));
                break;
            case "dump":
                Dump(go, 0);
                break;
            default:
                _output.WriteLine("unknown command: " + command);
                break;
        }
    }

    /// <summary>
    /// Where a player would tap the object: a UI object's centre; for a world object with a collider, the first
    /// point of its collider's top face (centre first) where a ray from the main camera hits it and not something
    /// standing on it; else the projection of its position.
    /// </summary>
    private static Vector2 ScreenPoint(GameObject go)
    {
        var collider = go.GetComponent<Collider>();
        var camera = Camera.main;
        if (go.transform is RectTransform || collider == null || camera == null)
        {
            return Engine.ScreenPoint(go);
        }
        var bounds = collider.bounds;
        var offsets = new[] { 0f, -0.3f, 0.3f, -0.45f, 0.45f };
        foreach (var dz in offsets)
        {
            foreach (var dx in offsets)
            {
                var world = new Vector3(bounds.center.x + dx * bounds.size.x, bounds.max.y, bounds.center.z + dz * bounds.size.z);
                Vector2 screen = camera.WorldToScreenPoint(world);
                RaycastHit hit;
                if (Physics.Raycast(camera.ScreenPointToRay(screen), out hit) && hit.collider.gameObject == go)
                {
                    return screen;
                }
            }
        }
        return Engine.ScreenPoint(go);
    }

    /// <summary>One frame; a scene loaded during it is printed.</summary>
    private static void Step()
    {
        Engine.Step();
        if (Application.loadedLevelName != _scene)
        {
            _scene = Application.loadedLevelName;
            _output.WriteLine("scene: " + _scene);
        }
    }

    /// <summary>Frames for that much game time, as Engine.Run counts them.</summary>
    private static void Run(float seconds)
    {
        var frames = (int)Math.Ceiling(seconds / Engine.FrameTime - 1e-4);
        for (var i = 0; i < frames; i++)
        {
            Step();
        }
    }

    private static float ParseFloat(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Finds an object by names from a root joined by '/'; "name[2]" is the third object of that name among its siblings.
    /// </summary>
    public static GameObject Find(string path)
    {
        var names = path.Split('/');
        var candidates = Engine.Roots().Select(r => r.transform).ToList();
        Transform found = null;
        foreach (var part in names)
        {
            string name = part;
            int index = 0;
            int bracket = part.IndexOf('[');
            if (bracket >= 0 && part.EndsWith("]"))
            {
                name = part.Substring(0, bracket);
                index = int.Parse(part.Substring(bracket + 1, part.Length - bracket - 2));
            }
            found = candidates.Where(t => t.name == name).Skip(index).FirstOrDefault();
            if (found == null)
            {
                return null;
            }
            candidates = Enumerable.Range(0, found.childCount).Select(i => found.GetChild(i)).ToList();
        }
        return found != null ? found.gameObject : null;
    }

    private static void Dump(GameObject go, int depth)
    {
        _output.WriteLine(new string(' ', depth * 2) + Describe(go));
        if (!go.activeSelf)
        {
            return;
        }
        var transform = go.transform;
        for (int i = 0; i < transform.childCount; i++)
        {
            Dump(transform.GetChild(i).gameObject, depth + 1);
        }
    }

    /// <summary>
    /// What a player sees of one object: name, active, text, sprite, colour when not white, toggle, slider, interactable, a
    /// group's alpha when below 1, tile type, position.
    /// </summary>
    private static string Describe(GameObject go)
    {
        var text = new StringBuilder(go.name);
        if (!go.activeSelf)
        {
            text.Append(" (inactive");
            if (go.transform.childCount > 0)
            {
                text.Append(", " + go.transform.childCount + " children");
            }
            text.Append(")");
        }
        var label = go.GetComponent<Text>();
        if (label != null)
        {
            text.Append(" text=\"" + label.text + "\"");
        }
        var input = go.GetComponent<InputField>();
        if (input != null)
        {
            text.Append(" input=\"" + input.text + "\"");
        }
        var image = go.GetComponent<Image>();
        if (image != null && image.sprite != null)
        {
            text.Append(" sprite=" + image.sprite.name);
        }
        if (image != null && !image.color.Equals(new Color(1, 1, 1)))
        {
            text.Append(" color=" + image.color);
        }
        var toggle = go.GetComponent<Toggle>();
        if (toggle != null)
        {
            text.Append(" isOn=" + toggle.isOn);
        }
        var slider = go.GetComponent<Slider>();
        if (slider != null)
        {
            text.Append(" value=" + slider.value.ToString(CultureInfo.InvariantCulture));
        }
        var selectable = go.GetComponent<Selectable>();
        if (selectable != null && !selectable.interactable)
        {
            text.Append(" interactable=False");
        }
        var group = go.GetComponent<CanvasGroup>();
        if (group != null && group.alpha < 1)
        {
            text.Append(string.Format(CultureInfo.InvariantCulture, " alpha={0:0.##}", group.alpha));
        }
        var tile = go.GetComponent<Tile>();
        if (tile != null)
        {
            text.Append(" tile=" + tile.Type);
        }
        var position = go.transform.position;
        text.Append(string.Format(CultureInfo.InvariantCulture, " @({0:0.##}, {1:0.##}, {2:0.##})", position.x, position.y, position.z));
        var scale = go.transform.localScale;
        if (scale != Vector3.one && !(go.transform is RectTransform))
        {
            text.Append(string.Format(CultureInfo.InvariantCulture, " scale=({0:0.##}, {1:0.##}, {2:0.##})", scale.x, scale.y, scale.z));
        }
        var angles = go.transform.localEulerAngles;
        if (angles != Vector3.zero)
        {
            text.Append(string.Format(CultureInfo.InvariantCulture, " rot=({0:0.#}, {1:0.#}, {2:0.#})", angles.x, angles.y, angles.z));
        }
        return text.ToString();
    }

    /// <summary>The saved player data, one key=value a line.</summary>
    private static void PrintPrefs()
    {
        PlayerPrefs.Save();
        var file = Path.Combine(Engine.PersistentDataPath, "PlayerPrefs.json");
        using (var doc = System.Text.Json.JsonDocument.Parse(File.ReadAllText(file)))
        {
            foreach (var property in doc.RootElement.EnumerateObject())
            {
                var value = property.Value.ValueKind == System.Text.Json.JsonValueKind.String
                    ? property.Value.GetString() : property.Value.GetRawText();
                _output.WriteLine(property.Name + "=" + value);
            }
        }
    }
}
