// The start: stands in for the Unity player. Registers the layers, packs StreamingAssets into the app zip, builds
// the scenes and prefabs in code with the project's components, runs frames and reads typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using InControl;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// Runs a text-driven session of the game. Main calls Setup, then reads commands from standard
/// input until end of input, "quit" or a game quit. Setup registers layers, scene builders and
/// prefab factories, including those named in the XML data, then loads the launcher. The builders
/// assemble objects through Make and Add, where Add gives serialized fields non-null defaults, and
/// Asset caches each field-referenced prefab in mAssets for one Setup. Each input command advances
/// time in 1/60 s steps through Player.Frame.
/// </summary>
public static class Host
{
    static readonly Vector3 Zero = Vector3.zero;
    /// <summary>
    /// Prefabs built through Asset, keyed by name. Setup clears it, and an entry whose object has
    /// been destroyed (Unity's == null) is built again.
    /// </summary>
    static readonly Dictionary<string, GameObject> mAssets = new Dictionary<string, GameObject>();
    /// <summary>
    /// The button names that "press" accepts. Lookup uses the default ordinal comparer, so "a" or
    /// "start" are refused.
    /// </summary>
    static readonly Dictionary<string, InputControlType> mButtons = new Dictionary<string, InputControlType>
    {
        { "A", InputControlType.Action1 }, { "B", InputControlType.Action2 }, { "X", InputControlType.Action3 },
        { "Y", InputControlType.Action4 }, { "Start", InputControlType.Start }, { "Back", InputControlType.Back },
        { "LB", InputControlType.LeftBumper }, { "RB", InputControlType.RightBumper }
    };
    /// <summary>
    /// The packed zip's path, set by the first PackApp call. Setup does not clear it, so later
    /// setups in the same process reuse that zip without packing again.
    /// </summary>
    static string mAppZip;
    /// <summary>
    /// One material shared by every button face. Setup creates it before any scene builder can run
    /// Button.
    /// </summary>
    static Material mButtonFace;

    public static void Main(string[] args)
    {
        // The first argument, if any, replaces the default persistent data folder under the local
        // application data folder.
        Setup(args.Length > 0 ? args[0]
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "vr-tower-defence"));
        string line;
        // ReadLine returns null at end of input, which ends the session like "quit".
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0)
            {
                continue;
            }
            // Each command is echoed before its output, so a transcript pairs every command with
            // what it printed.
            Console.WriteLine("> " + line);
            // The command is the text up to the first space, and the rest, trimmed, is its
            // argument. For example, "stick left 0 1" gives command "stick" and argument "left 0
            // 1", and "screen" gives an empty argument.
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "look": Look(arg); break;
                case "press": Press(arg); break;
                case "key": Key(arg); break;
                case "stick": Stick(arg); break;
                case "wait":
                    float seconds;
                    // The invariant culture makes "0.5" parse the same under any system locale.
                    if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    {
                        Run(seconds);
                    }
                    else
                    {
                        Console.WriteLine("wait <seconds>");
                    }
                    break;
                case "screen": foreach (string s in Screen()) Console.WriteLine(s); break;
                case "quit": return;
                default: Console.WriteLine("unknown command: " + line); break;
            }
            // Checked after every command, so a quit raised by the game inside any frame ends the
            // loop even when more input is waiting.
            if (Player.QuitRequested)
            {
                return;
            }
        }
    }

    // ---- the player's part ----

    // The game's own statics (CGame.Instance, CResourceCache, ...) outlive Player.Reset: a caller that sets up again
    // (as the tests do) clears them first.
    public static void Setup(string persistentDataPath)
    {
        // The player is reset and the asset cache cleared before anything is registered, so
        // nothing built for an earlier Setup is handed out again.
        Player.Reset();
        mAssets.Clear();
        // These numbers pair with the names that Pick, Vehicle and BuildMap look up through
        // LayerMask.NameToLayer. An unregistered name there would give those objects a different
        // layer.
        Player.AddLayer(0, "Default");
        Player.AddLayer(8, "Road");
        Player.AddLayer(9, "Unit");
        Player.AddLayer(10, "Selectable");
        // GameHook is given execution order 100, so relative to default-order scripts it is placed
        // later.
        Player.SetExecutionOrder(typeof(GameHook), 100);
        string streamingAssets = FindStreamingAssets();
        // DataPath is the zip file's own path rather than a folder.
        Player.DataPath = PackApp(streamingAssets);
        // CreateDirectory does nothing when the folder already exists, so reusing a data folder
        // keeps its saved files.
        Directory.CreateDirectory(persistentDataPath);
        Player.PersistentDataPath = persistentDataPath;
        mButtonFace = Mat("button face");

        // The builders are passed as delegates and are not called here. Each one constructs its
        // scene's objects when that scene is loaded.
        Player.RegisterScene("launcher", BuildLauncher);
        Player.RegisterScene("hub", BuildHub);
        // The loading scene is a single text object, 6 m in front of where the camera rig stands,
        // carrying the LoadingScreen component.
        Player.RegisterScene("loading", () => Add<LoadingScreen>(Text("Loading", null, new Vector3(0, 1.6f, -8), "Loading").gameObject));
        Player.RegisterPrefab("Prefabs/UI/World Cursor", WorldCursor);
        Player.RegisterPrefab("Prefabs/FX/FX hacking beam", HackingBeam);
        Player.RegisterPrefab("Prefabs/FX/FX completed endless map", EndlessResult);
        Player.RegisterPrefab("Prefabs/UI/UI flyout - creep reached goal", () => Add<UIFlyout>(Make("UI flyout - creep reached goal", null, Zero)).gameObject);

        // the data names the map scenes and the entity, beam, intro and HUD prefabs
        string data = string.Join("\n", Directory.GetFiles(streamingAssets, "*.xml", SearchOption.AllDirectories).Select(File.ReadAllText));
        // Every name between SceneName tags in any XML file is registered with the same builder,
        // so all map scenes share one layout.
        foreach (Match m in Regex.Matches(data, "<SceneName>([^<]+)</SceneName>"))
        {
            Player.RegisterScene(m.Groups[1].Value.Trim(), BuildMap);
        }
        // A match runs from "Prefabs/" to the next <, > or quote, so
        // <Prefab>Prefabs/Towers/Gun</Prefab> yields "Prefabs/Towers/Gun". Distinct keeps one
        // entry per path however many files repeat it.
        foreach (string path in Regex.Matches(data, "Prefabs/[^<>\"]+").Select(m => m.Value.Trim()).Distinct())
        {
            // Paths in folders that PrefabByFolder does not recognise return null and are left
            // unregistered.
            Func<GameObject> build = PrefabByFolder(path);
            if (build != null)
            {
                Player.RegisterPrefab(path, build);
            }
        }

        // The launcher is loaded only once every scene and prefab is registered.
        SceneManager.LoadScene("launcher");
    }

    /// <summary>
    /// Time is stepped at 60 frames per second, rounded to whole frames. For example, 0.5 s gives
    /// 30 frames, 0.01 s rounds 0.6 up to 1 frame, and zero or negative values give none. The loop
    /// stops early once the game asks to quit.
    /// </summary>
    public static void Run(float seconds)
    {
        for (int i = (int)Math.Round(seconds * 60); i > 0 && !Player.QuitRequested; i--)
        {
            Player.Frame(1 / 60f);
        }
    }

    /// <summary>
    /// The button is held down for one frame and released on the next, so the game sees both edges.
    /// Each press advances 2/60 s.
    /// </summary>
    public static void Press(string button)
    {
        InputControlType control;
        if (!mButtons.TryGetValue(button, out control))
        {
            Console.WriteLine("no button " + button + " (A B X Y Start Back LB RB)");
            return;
        }
        InputManager.ActiveDevice.SetPressed(control, true);
        Player.Frame(1 / 60f);
        InputManager.ActiveDevice.SetPressed(control, false);
        Player.Frame(1 / 60f);
    }

    // A key (Escape, Y, LeftAlt, W, S) down for a frame, then up.
    public static void Key(string name)
    {
        KeyCode key;
        // Enum.TryParse matches names case-sensitively. None is refused because it stands for no
        // key.
        if (!Enum.TryParse(name, out key) || key == KeyCode.None)
        {
            Console.WriteLine("no key " + name + " (Escape Y LeftAlt W S)");
            return;
        }
        // As with Press, the key is down for one frame and up for the next.
        Input.SetKey(key, true);
        Player.Frame(1 / 60f);
        Input.SetKey(key, false);
        Player.Frame(1 / 60f);
    }

    // A stick held at x, y until set again.
    public static void Stick(string args)
    {
        // The command needs exactly three words. For example, "left 0.5 -1" sets the left stick to
        // (0.5, -1).
        string[] a = args.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float x = 0, y = 0;
        // && binds tighter than ||, so the side test fails only when the first word is neither
        // "left" nor "right".
        if (a.Length != 3 || a[0] != "left" && a[0] != "right" || !float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
            || !float.TryParse(a[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
        {
            Console.WriteLine("stick <left|right> <x> <y>");
            return;
        }
        // No frame runs here. The value stays on the device and is read by frames that later
        // commands run.
        InputManager.ActiveDevice.SetStick(a[0] == "left", new Vector2(x, y));
    }

    // Turns the look pivot (what mouse look or the head turns) to the object, or to the n-th active object of a name
    // ("Tower button(Clone) 2"), and holds it there until the view and the gaze have settled on it.
    public static bool Look(string objectName)
    {
        // Unity's FindObjectsOfType returns only active objects, so inactive panels and reticles
        // cannot be targets.
        Transform[] shown = Object.FindObjectsOfType<Transform>();
        // An exact name is tried first, so an object really named "Foo 2" wins over the second
        // "Foo".
        Transform target = shown.FirstOrDefault(t => t.name == objectName);
        int space = objectName.LastIndexOf(' '), n;
        // The fallback reads a trailing positive integer as a 1-based index. For example, "Tower
        // button(Clone) 2" looks for name "Tower button(Clone)" and skips the first match.
        if (target == null && space > 0 && int.TryParse(objectName.Substring(space + 1), out n) && n > 0)
        {
            target = shown.Where(t => t.name == objectName.Substring(0, space)).Skip(n - 1).FirstOrDefault();
        }
        if (target == null)
        {
            Console.WriteLine("no active object named " + objectName);
            return false;
        }
        // Aiming continues until this Selectable becomes the player's current one. A target
        // without a Selectable only gets the minimum frames.
        Selectable wanted = target.GetComponentInChildren<Selectable>();
        // The primary camera transform is the "Look" object built in BuildLauncher. Its parent,
        // LookPivot, is what gets rotated, so CameraManager must already exist from the launcher
        // scene.
        Transform look = CameraManager.Instance.GetCameraTransform(eCameraType.Primary);
        // Runs at least 6 and at most 60 frames. It stops early once the wanted Selectable is
        // current, or when the target is destroyed (Unity's null). The method returns true even if
        // the selection never settled within 60 frames.
        for (int frame = 0; target != null && frame < 60 && (frame < 6 || wanted != null && CPlayerController.CurrentSelectable != wanted); frame++)
        {
            Collider collider = target.GetComponentInChildren<Collider>();
            // A collider's bounds centre is aimed at first, since that is what the gaze ray must
            // hit. The transform position is used when there is none.
            Vector3 point = collider != null ? collider.bounds.center : target.position;
            look.parent.rotation = Quaternion.LookRotation(point - look.position);
            Player.Frame(1 / 60f);
        }
        return true;
    }

    // The texts now shown: every active TextMeshPro with visible text.
    public static List<string> Screen()
    {
        List<string> lines = new List<string>();
        foreach (TextMeshPro t in Object.FindObjectsOfType<TextMeshPro>())
        {
            string s = t.text ?? "";
            // The text is cut to maxVisibleCharacters, clamped at zero, so a text still being
            // revealed reports only what shows. For example, "Loading" with 3 visible gives "Loa".
            s = s.Substring(0, Math.Max(0, Math.Min(s.Length, t.maxVisibleCharacters)));
            if (t.enabled && s.Trim().Length > 0)
            {
                // Newlines become " / " so each text stays on one output line.
                lines.Add(t.name + ": " + s.Replace("\n", " / "));
            }
        }
        return lines;
    }

    static string FindStreamingAssets()
    {
        // Each start folder is walked upward to the filesystem root: first the working directory,
        // then the application's base folder. The first StreamingAssets folder found wins.
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
            {
                string path = Path.Combine(d.FullName, "StreamingAssets");
                if (Directory.Exists(path))
                {
                    return path;
                }
            }
        }
        throw new DirectoryNotFoundException("StreamingAssets not found above " + Directory.GetCurrentDirectory());
    }

    // The app zip holds assets/<StreamingAssets files>, as the phone's package does.
    static string PackApp(string streamingAssets)
    {
        if (mAppZip != null)
        {
            return mAppZip;
        }
        // The folder name includes the process ID, so two hosts running at once do not share a
        // zip. It is removed recursively when the process exits.
        string dir = Path.Combine(Path.GetTempPath(), "vr-tower-defence-app-" + Environment.ProcessId);
        Directory.CreateDirectory(dir);
        AppDomain.CurrentDomain.ProcessExit += (s, e) => Directory.Delete(dir, true);
        string zip = Path.Combine(dir, "app.apk");
        // File.Delete does not fail when the file is absent, and ZipArchiveMode.Create needs no
        // existing file there.
        File.Delete(zip);
        using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
        {
            foreach (string file in Directory.GetFiles(streamingAssets, "*", SearchOption.AllDirectories))
            {
                // Entry names are relative to StreamingAssets with forward slashes. For example,
                // StreamingAssets\Data\maps.xml becomes "assets/Data/maps.xml".
                archive.CreateEntryFromFile(file, "assets/" + Path.GetRelativePath(streamingAssets, file).Replace('\\', '/'));
            }
        }
        return mAppZip = zip;
    }

    // ---- builder helpers ----

    static GameObject Make(string name, Transform parent, Vector3 localPosition)
    {
        // Creates a named object. With a parent, localPosition is relative to it; without one, it
        // is a world position.
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            // worldPositionStays false keeps the new object's local values instead of adjusting
            // them to hold its world pose.
            go.transform.SetParent(parent, false);
        }
        go.transform.localPosition = localPosition;
        return go;
    }

    /// <summary>
    /// Every component the builders add goes through here, so Fill runs on each of them before any
    /// field is assigned.
    /// </summary>
    static T Add<T>(GameObject go) where T : Component
    {
        T c = go.AddComponent<T>();
        Fill(c, 0);
        return c;
    }

    // As Unity's deserialisation does: serialized arrays, lists, strings and [Serializable] objects are never null.
    static void Fill(object o, int depth)
    {
        // Walks up the type hierarchy, stopping before MonoBehaviour or object. DeclaredOnly at
        // each level reaches private fields of base classes too.
        for (Type t = o.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                Type ft = f.FieldType;
                // Skipped: readonly fields, [NonSerialized] fields, non-public fields without
                // [SerializeField], and fields already set. Value-type fields always box to
                // non-null, so they are never touched.
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(o) != null)
                {
                    continue;
                }
                if (ft == typeof(string))
                {
                    f.SetValue(o, "");
                }
                else if (ft.IsArray)
                {
                    // An empty array of the element type. For example, an int[] field becomes new
                    // int[0].
                    f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                {
                    f.SetValue(o, Activator.CreateInstance(ft));
                }
                else if (depth < 3 && ft.IsClass && ft.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(ft)
                    && !typeof(Delegate).IsAssignableFrom(ft) && !(ft.Namespace ?? "").StartsWith("System") && ft.GetConstructor(Type.EmptyTypes) != null)
                {
                    object v = Activator.CreateInstance(ft);
                    Fill(v, depth + 1);
                    f.SetValue(o, v);
                }
            }
        }
    }

    static TextMeshPro Text(string name, Transform parent, Vector3 localPosition, string text = "")
    {
        // The text is set after Add, overwriting the empty string that Fill gave it.
        TextMeshPro t = Add<TextMeshPro>(Make(name, parent, localPosition));
        t.text = text;
        return t;
    }

    static Material Mat(string name)
    {
        // Each call makes a separate gray material named for its use, so a renderer can change its
        // colour without affecting others.
        Material m = new Material();
        m.name = name;
        m.SetColor("_echoRGBA", Color.gray);
        return m;
    }

    static MeshRenderer Mesh(string name, Transform parent, Vector3 localPosition)
    {
        MeshRenderer r = Add<MeshRenderer>(Make(name, parent, localPosition));
        // Each mesh gets its own material under its own name, unlike button faces, which share
        // mButtonFace.
        r.sharedMaterial = Mat(name);
        return r;
    }

    static GameObject Inactive(GameObject go)
    {
        // Returns the same object so a build and its deactivation fit in one expression.
        go.SetActive(false);
        return go;
    }

    // A prefab referenced from a field: built once per Setup.
    static GameObject Asset(string name, Func<GameObject> build)
    {
        GameObject go;
        if (!mAssets.TryGetValue(name, out go) || go == null)
        {
            mAssets[name] = go = Player.BuildAsset(build);
        }
        return go;
    }

    static GameObject Blank(string name)
    {
        // An empty object cached under its name, used where a field only needs some prefab to
        // instantiate.
        return Asset(name, () => new GameObject(name));
    }

    // A pick target: the Selectable with its collider on the Selectable layer, commands by button (A, B, X, Y).
    static T Pick<T>(string name, Transform parent, Vector3 localPosition, params string[] commands) where T : Selectable
    {
        GameObject go = Make(name, parent, localPosition);
        // Needs the "Selectable" layer registered in Setup.
        go.layer = LayerMask.NameToLayer("Selectable");
        // A 0.5 radius sphere gives every pick target the same hit size whatever it sits on.
        Add<SphereCollider>(go).radius = 0.5f;
        T s = Add<T>(go);
        s.ActivateOnDown = true;
        // The commands map to buttons by index. Passing none gives an empty array, so such a
        // target has no command.
        s.ActivationCommands = commands.Select(c => new SelectableActivationCommand { ActivationCommand = c }).ToArray();
        return s;
    }

    static T Button<T>(string name, Transform parent, Vector3 localPosition, string command, string label, params eMapState[] states) where T : UIWorldButton
    {
        GameObject go = Make(name, parent, localPosition);
        T b = Add<T>(go);
        // The label and face hang under Visual, while the pick target is a sibling named "Select".
        // Any T that drives Visual therefore affects the label and face but not the hit sphere.
        b.Visual = Make("Visual", go.transform, Zero);
        MeshRenderer face = Add<MeshRenderer>(Make("Face", b.Visual.transform, Zero));
        face.sharedMaterial = mButtonFace;
        b.FaceRenderers = new Renderer[] { face };
        b.ActiveMapStates = states;
        if (label != null)
        {
            // The label sits 0.1 toward -z, the side facing the player in these scenes. A null
            // label leaves MainTextLabel unset.
            b.MainTextLabel = Text(name + " label", b.Visual.transform, new Vector3(0, 0, -0.1f), label);
        }
        Pick<Selectable>("Select", go.transform, Zero, command);
        return b;
    }

    static UIWorldButton Button(string command, Transform parent, Vector3 localPosition, string label, params eMapState[] states)
    {
        // The command doubles as the object's name. BuildHub and BuildMap rely on this when they
        // find "HubShowHelpPanel" and "StartMap" by name.
        return Button<UIWorldButton>(command, parent, localPosition, command, label, states);
    }

    static CLaunchPointInfo[] LaunchPoint(Transform parent, Vector3 localPosition)
    {
        // A single launch point, whose origin is a child of the given parent at the given local
        // position.
        return new[] { new CLaunchPointInfo { LaunchOrigin = Make("Launch point", parent, localPosition).transform } };
    }

    // ---- scenes ----

    static void BuildLauncher()
    {
        GameObject hookObject = Make("GameHook", null, Zero);
        // GameSettings shares GameHook's object, and GameHook has execution order 100 from Setup.
        GameHook hook = Add<GameHook>(hookObject);
        Add<GameSettings>(hookObject);
        hook.DaydreamController = Make("DaydreamController", hookObject.transform, Zero).transform;
        hook.LaserPointer = Make("LaserPointer", hookObject.transform, Zero);
        // The in-game medal award is a full prefab with its own builder. The hub medal and
        // level-unlock effects are empty objects.
        hook.IngameMedalAwardPrefab = Asset("Medal award", MedalAward);
        hook.HubMedalAwardPrefab = Blank("FX hub medal award");
        hook.HubLevelUnlockPrefab = Blank("FX hub level unlock");
        hook.GoldMedalMat = Mat("gold medal");
        hook.SilverMedalMat = Mat("silver medal");
        hook.BronzeMedalMat = Mat("bronze medal");

        // the camera rig: CameraManager / CameraRoot / LookPivot (mouse look) / Look (the camera) / FadeQuad
        GameObject rig = Make("CameraManager", null, new Vector3(0, 1.6f, -14));
        GameObject root = Make("CameraRoot", rig.transform, Zero);
        GameObject pivot = Make("LookPivot", root.transform, Zero);
        Add<MouseLook>(pivot);
        Transform look = Make("Look", pivot.transform, Zero).transform;
        // The fade quad is a child of the camera, 0.3 in front, so it covers the view wherever it
        // turns.
        Mesh("FadeQuad", look, new Vector3(0, 0, 0.3f));
        // One primary camera setup, using the same look transform for standard and VR viewing,
        // with no VR cameras.
        Add<CameraManager>(rig).InitialCameraSetup = new[]
        {
            new MultiCameraSetup { CameraType = eCameraType.Primary, CameraRootObject = root, StandardLookTransform = look, VRLookTransform = look, VRCameras = new Camera[0] }
        };

        // The launcher stands 6 m ahead of the camera rig at z -14.
        Launcher launcher = Add<Launcher>(Make("Launcher", null, new Vector3(0, 1.6f, -8)));
        launcher.CompanyLogoObject = Text("Company logo", launcher.transform, Zero, "Company logo").gameObject;
        launcher.GameLogoObject = Text("Game logo", launcher.transform, Zero, "Game logo").gameObject;
        launcher.DemoObject = Text("Demo", launcher.transform, Vector3.down, "Demo").gameObject;
    }

    // The menu comes first, so that its Start (showing the main menu) runs before HubController's Start selects a
    // map item. The planet turns the selected map item (30 degrees apart around it) in front of the player.
    static void BuildHub()
    {
        UIHub ui = Add<UIHub>(Make("HubUI", null, Zero));
        GameObject main = Make("Main menu", ui.transform, new Vector3(0, 1.6f, -5));
        ui.MainPanelObject = main;
        string[] commands = { "GoToMaps", "HubShowTowerInfo", "HubShowVehicleInfo", "HubShowControlInfo", "HubShowAbilityInfo", "HubShowAboutInfo", "HubShowHelpPanel" };
        string[] labels = { "Play", "Towers", "Vehicles", "Controls", "VR powers", "About", "Help" };
        for (int i = 0; i < commands.Length; i++)
        {
            // Buttons step down 0.6 from a local 1.6 under a menu at height 1.6. "Play" therefore
            // ends up at world height 3.2, and "Help" (i = 6) at 3.2 - 3.6 = -0.4.
            Button(commands[i], main.transform, new Vector3(0, 1.6f - 0.6f * i, 0), labels[i]);
        }
        // The Help button is found by its name, which Button took from the command
        // "HubShowHelpPanel".
        ui.HelpButtonObject = main.transform.Find("HubShowHelpPanel").gameObject;
        ui.MoreGamesButtonObject = Make("More games", main.transform, Zero);
        UIWorldButton back = Button("BackToMainMenu", ui.transform, new Vector3(2.5f, 0.6f, -4), "Main menu");
        ui.BackToMainMenuObject = back.gameObject;
        ui.BackToMainMenuSelectable = back.GetComponentInChildren<Selectable>();

        Transform planet = Make("Planet", null, new Vector3(0, 1.6f, 2)).transform;
        HubController hub = Add<HubController>(Make("HubController", null, Zero));
        hub.PlanetTransform = planet;
        hub.MainMenuViewTransform = Make("MainMenuView", planet, Zero).transform;

        int id = 0;
        // Ordinal sorting of the proto keys gives each map the same ID on every run, whatever
        // order the dictionary holds.
        foreach (string map in CGame.GameDB.GetProtos<CMapProto>().Keys.OrderBy(k => k, StringComparer.Ordinal))
        {
            Transform view = Make(map + " view", planet, Zero).transform;
            // The main menu view sits at 0 degrees and map n at 30 × (n + 1). For example, the
            // first map is at 30 degrees and the third at 90.
            view.localRotation = Quaternion.Euler(0, 30 * (id + 1), 0);
            GameObject item = Make(map, view, new Vector3(0, 0, -6));
            HubMapSelect select = Add<HubMapSelect>(item);
            select.TargetMapProtoName = map;
            select.ID = id++;
            select.ViewTransform = view;
            select.MainSelectable = Pick<Selectable>("Select", item.transform, Zero, "LaunchMap");
            select.MapDisplayNameComponent = Text(map + " name", item.transform, new Vector3(0, 0.8f, 0));
            select.UIRootObject = Make("UI", item.transform, Zero);
            select.EndlessRootObject = Make("Endless root", select.UIRootObject.transform, Zero);
            // The Endless toggle is named after its map, so Look can target one map's toggle by
            // name.
            select.EndlessButtonSelectable = Pick<Selectable>(map + " Endless", select.EndlessRootObject.transform, new Vector3(0, -1.5f, 0), "ToggleEndless");
            select.EndlessEnabledVisualObject = Text(map + " endless", select.EndlessButtonSelectable.transform, Zero, "Endless").gameObject;
            select.MedalRenderer = Mesh("Medal", item.transform, new Vector3(0.8f, 0, 0));
            // The medal starts inactive, which leaves showing it to HubMapSelect.
            select.MedalObject = Inactive(select.MedalRenderer.gameObject);
            select.GlobeObject = Make("Globe", item.transform, Zero);
            select.MapPreviewAnchor = Make("Preview", item.transform, Zero).transform;
        }

        UIHubTowerInfo towers = Panel<UIHubTowerInfo>(ui, "Tower info", "Towers");
        towers.TowerInfoPrefab = Asset("Tower card", () => TowerCard(null).gameObject);
        towers.FirstInfoAnchor = Make("First", towers.transform, new Vector3(-1, 1.2f, 0)).transform;
        towers.InfoSpacing = new Vector2(2, 0.8f);
        UIHubVehicleInfo vehicles = Panel<UIHubVehicleInfo>(ui, "Vehicle info", "Vehicles");
        vehicles.VehicleInfoPrefab = Asset("Vehicle card", () => VehicleCard(null).gameObject);
        vehicles.FirstInfoAnchor = Make("First", vehicles.transform, new Vector3(-1, 1.2f, 0)).transform;
        vehicles.InfoSpacing = new Vector2(2, 0.8f);
        ui.HubTowerUI = towers;
        ui.HubVehicleUI = vehicles;
        ui.HubControlUI = Panel<UIHubControlInfo>(ui, "Control info", "Controls");
        ui.HubAbilityUI = Panel<UIHubAbilityInfo>(ui, "Ability info", "VR powers");
        ui.HubAboutUI = Panel<UIHubAboutInfo>(ui, "About info", "About");
        ui.HubHelpPanel = Panel<UIHubInfo>(ui, "Help panel", "Help");
        ui.HubWonGameUI = Panel<UIHubWonGameInfo>(ui, "Won game info", "You won the game");
        // The title object is found by the name Panel gives it, name + " title". The typing effect
        // on it notifies the won-game panel when done.
        Add<TeletypeTMPro>(ui.HubWonGameUI.transform.Find("Won game info title").gameObject).CompletionNotifyTarget = ui.HubWonGameUI.gameObject;
    }

    // An info panel (shown in place of the main menu) with its title and a button back to the main menu.
    static T Panel<T>(UIHub ui, string name, string title) where T : UIHubInfo
    {
        // Every panel takes the main menu's position and starts inactive, so it only appears when
        // something activates it.
        T panel = Add<T>(Make(name, ui.transform, new Vector3(0, 1.6f, -5)));
        Text(name + " title", panel.transform, new Vector3(0, 2, 0), title);
        Button("HubShowMainMenu", panel.transform, new Vector3(0, -1.8f, 0), "Back");
        Inactive(panel.gameObject);
        return panel;
    }

    // A map: a road along +Z from the spawners (z 25, within the 40 m that the player's gaze reaches in a map) to the
    // goals (land z -10; air z -4, beyond the HUD, so what ends its flight there can't hang in front of its buttons),
    // six sockets beside it (the last one frozen), the HUD between the player (z -14) and the road, above the view
    // down the road.
    static void BuildMap()
    {
        UIHUDController hud = Add<UIHUDController>(Make("HUD", null, Zero));
        hud.TowerButtonPrefab = Asset("Tower button", TowerButton);
        hud.TowerButtonSpacing = 1.5f;
        hud.TowerButtonCenterAnchor = Make("Tower buttons", hud.transform, new Vector3(0, -0.4f, -9)).transform;
        hud.MapNameText = Text("Map name", hud.transform, new Vector3(0, 6.2f, -6));
        hud.VRPowerHelpText = Text("VR power", hud.transform, new Vector3(3, 4.9f, -6));
        GameObject resume = Inactive(Make("Continue", hud.transform, new Vector3(0, 1, -8)));
        Pick<Selectable>("Select", resume.transform, Zero, "Continue");
        Text("Continue label", resume.transform, new Vector3(0, 0, -0.1f), "Continue");
        hud.IntroContinueButton = resume;

        string[] commands = { "StartMap", "Pause", "Resume", "FastForward", "QuitMap", "Replay", "NextMap" };
        string[] labels = { "Start", "Pause", "Resume", "Fast forward", "Quit", "Replay", "Next map" };
        eMapState[][] states =
        {
            new[] { eMapState.None }, new[] { eMapState.Running }, new[] { eMapState.Paused }, new[] { eMapState.Running },
            new[] { eMapState.Paused, eMapState.Won, eMapState.Lost }, new[] { eMapState.Paused, eMapState.Won, eMapState.Lost },
            new[] { eMapState.Won }
        };
        for (int i = 0; i < commands.Length; i++)
        {
            // Seven buttons 1.5 apart: x = 1.5i - 4.5 runs from -4.5 for "Start" to 4.5 for "Next
            // map". Each command takes the map states at the same index. "Start" shows only in
            // None, and "Quit" and "Replay" show in Paused, Won and Lost.
            Button(commands[i], hud.transform, new Vector3(1.5f * i - 4.5f, 4.6f, -6), labels[i], states[i]);
        }
        // StartMap is found by the name Button gave it from its command.
        hud.MapIntroHideObjects = new[] { hud.TowerButtonCenterAnchor.gameObject, hud.transform.Find("StartMap").gameObject };

        TextMeshPro credits = Text("Credits", hud.transform, new Vector3(-3, 5.4f, -6));
        UICurrencyDisplay currency = Add<UICurrencyDisplay>(credits.gameObject);
        currency.CurrencyText = credits;
        currency.CurrencyType = eCurrencyType.Credits;
        TextMeshPro health = Text("Health", hud.transform, new Vector3(-1.5f, 5.4f, -6));
        Add<UIHealthDisplay>(health.gameObject).Text = health;
        UITimeDisplay time = Add<UITimeDisplay>(Make("Time", hud.transform, new Vector3(3, 5.4f, -6)));
        time.TextMinutes = Text("Minutes", time.transform, Zero);
        time.TextSeconds = Text("Seconds", time.transform, Vector3.right * 0.5f);
        UIEnergyDisplay energy = Add<UIEnergyDisplay>(Make("Energy", hud.transform, new Vector3(1.5f, 5.4f, -6)));
        energy.BarScaleRoot = Make("Energy bar", energy.transform, Zero).transform;
        energy.EnergyIconSpriteRenderer = Add<SpriteRenderer>(Make("Energy icon", energy.transform, Zero));
        energy.EnergyFullFX = Make("Energy full", energy.transform, Zero);
        energy.ActivationHelp = Inactive(Make("Energy activation help", energy.transform, Zero));
        Button("ActivateVRPower", energy.ActivationHelp.transform, Vector3.up * 0.8f, "VR power", eMapState.Running);
        energy.UsageHelpText = Make("Energy usage help", energy.transform, Zero);
        energy.PowerNameText = Text("Energy power name", energy.transform, Zero);

        // The wave display is a button whose pick target sends "ShowTooltip". With a null label it
        // shows no text of its own.
        UIWaveDisplay waves = Button<UIWaveDisplay>("Waves", hud.transform, new Vector3(0, 5.4f, -6), "ShowTooltip", null);
        waves.CurrentWaveTextIndicator = Text("Wave", waves.transform, Vector3.left * 0.3f);
        waves.MaxWavesTextIndicator = Text("Waves total", waves.transform, Vector3.right * 0.3f);
        waves.NextWaveDisplayObject = Make("Next wave", waves.transform, Vector3.down * 0.4f);
        waves.NextWaveLabel = Text("Next wave label", waves.NextWaveDisplayObject.transform, Zero);
        waves.WaveIconContainer = Make("Wave icons", waves.NextWaveDisplayObject.transform, Zero).transform;
        // One wave icon per creep proto, each starting inactive and showing the creep's display
        // name.
        waves.WaveIconInfos = CGame.GameDB.GetProtos<CEntityProto>().Values.Where(e => e.EntityType == eEntityType.Creep).Select(e => new WaveIconInfo
        {
            ProtoName = e.Name, NextWaveIconObject = Inactive(Text("Wave icon", waves.WaveIconContainer, Vector3.right * 0.8f, e.GetDisplayName()).gameObject)
        }).ToArray();
        waves.VehicleTooltip = VehicleCard(waves.transform);
        Inactive(waves.VehicleTooltip.gameObject);
        waves.HoveredObject = Make("Hovered", waves.transform, Zero);
        waves.NewlySeenVehicleObject = Make("New vehicle", waves.transform, Zero);

        foreach (eMapState state in new[] { eMapState.Paused, eMapState.Won, eMapState.Lost })
        {
            MapStateShowHideHelper menu = Add<MapStateShowHideHelper>(Make(state + " menu", hud.transform, new Vector3(0, 3.8f, -6)));
            menu.ActiveMapStates = new[] { state };
            // The title comes from the state's name in lower case. For example, Won gives "Map
            // won" and Paused gives "Map paused".
            menu.ShowHideObjects = new[] { Text(state + " title", menu.transform, Zero, "Map " + state.ToString().ToLowerInvariant()).gameObject };
        }

        FlyoutManager flyouts = Add<FlyoutManager>(Make("Flyouts", null, Zero));
        // Currency and close-call bonus flyouts share one cached prefab.
        flyouts.CurrencyFlyoutPrefab = flyouts.CloseCallBonusFlyoutPrefab = Asset("Flyout", Flyout);

        GameObject ground = Make("Ground", null, new Vector3(0, -0.25f, 15));
        // The ground box is 0.2 thick at y -0.25, so its top is at -0.15, just below the road.
        Add<BoxCollider>(ground).size = new Vector3(100, 0.2f, 100);
        GameObject road = Make("Road", null, new Vector3(0, -0.1f, 15));
        road.layer = LayerMask.NameToLayer("Road");
        // The road box has its top at y 0 and spans x -3 to 3 and z -15 to 45, covering both land
        // waypoints.
        Add<BoxCollider>(road).size = new Vector3(6, 0.2f, 60);
        // a loop of four quarter circles, 20 around, 12 above the valley
        BezierSpline route = Add<BezierSpline>(Make("Ambient route", null, new Vector3(0, 12, 15)));
        route.points = new Vector3[13];
        for (int i = 0; i < 13; i++)
        {
            // Corners (i % 3 == 0) sit at quarter turns: i = 0 at 0, i = 3 at 90 degrees, through
            // i = 12 back at 360. Each i % 3 == 1 point leaves its corner along the tangent. Each
            // i % 3 == 2 point enters the next corner against it. For example, i = 2 gives a =
            // π/2, corner (0, 0, 20), tangent (-11, 0, 0), point (11, 0, 20).
            float a = Mathf.PI / 2 * (i / 3 + (i % 3 == 2 ? 1 : 0));
            // 11 is close to 0.5523 × 20, the control length at which a cubic Bezier approximates
            // a quarter circle of radius 20.
            Vector3 corner = new Vector3(Mathf.Cos(a), 0, Mathf.Sin(a)) * 20, tangent = new Vector3(-Mathf.Sin(a), 0, Mathf.Cos(a)) * 11;
            route.points[i] = i % 3 == 0 ? corner : i % 3 == 1 ? corner + tangent : corner - tangent;
        }
        Waypoint<CreepSpawner>("Spawner Land", new Vector3(0, 0, 25), eEntityMoveType.Land);
        Waypoint<CreepGoal>("Goal Land", new Vector3(0, 0, -10), eEntityMoveType.Land);
        Waypoint<CreepSpawner>("Spawner Air", new Vector3(4, 6, 25), eEntityMoveType.Air);
        Waypoint<CreepGoal>("Goal Air", new Vector3(4, 6, -4), eEntityMoveType.Air);

        for (int i = 0; i < 6; i++)
        {
            // Even indices go left (x -4) and odd ones right (x 4), in pairs at z 0, 10 and 20.
            // The sixth socket, at (4, 0, 20), is the frozen one.
            Socket(i + 1, new Vector3(i % 2 == 0 ? -4 : 4, 0, 10 * (i / 2)), i == 5);
        }
    }

    static void Waypoint<T>(string name, Vector3 position, eEntityMoveType moveType) where T : CreepWaypoint
    {
        // The move type decides whether land or air creeps use this spawner or goal.
        Add<T>(Make(name, null, position)).EntityMoveType = moveType;
    }

    // The socket's pick collider sits low, clear of the shots leaving the tower built on it.
    static void Socket(int number, Vector3 position, bool frozen)
    {
        GameObject go = Make("Socket " + number, null, position);
        TowerSocket socket = Add<TowerSocket>(go);
        socket.SellFXPrefab = Blank("FX tower sold");
        socket.UpgradeFXPrefab = Blank("FX tower upgraded");
        socket.Frozen = frozen;
        // By the A, B, X, Y order, "PlaceTower" is on A and "SellTower" on Y, while the empty
        // strings give B and X no command.
        SelectableSocket select = Pick<SelectableSocket>("Select", go.transform, new Vector3(0, -0.2f, 0), "PlaceTower", "", "", "SellTower");
        select.SellUpgradeReticlePrefab = Asset("Sell upgrade reticle", SellUpgradeReticle);
        select.ReticlePrefab = Asset("Placement reticle", PlacementReticle);
        if (frozen)
        {
            // Only frozen sockets get the ice object, its explosion effect and the break-ice
            // reticle.
            socket.IceObject = Make("Ice", go.transform, Zero);
            socket.IceExplodePrefab = Blank("FX ice explode");
            select.BreakIceReticlePrefab = Asset("Break ice reticle", BreakIceReticle);
        }
    }

    // ---- prefabs the code and the data load ----

    static Func<GameObject> PrefabByFolder(string path)
    {
        // The name is the last path segment. For example, "Prefabs/Towers/Gun" builds a tower
        // named "Gun".
        string name = path.Substring(path.LastIndexOf('/') + 1);
        if (path.StartsWith("Prefabs/Towers/")) return () => Tower(name);
        if (path.StartsWith("Prefabs/Vehicles/")) return () => Vehicle(name);
        if (path.StartsWith("Prefabs/Projectiles/")) return () => Projectile(path, name);
        if (path.StartsWith("Prefabs/Drones/")) return () => Drone(name);
        if (path.StartsWith("Prefabs/Hazards/")) return () => Entity<Rigidbody>(name).gameObject;
        if (path.StartsWith("Prefabs/Ambient/")) return () => Entity<SplineWalker>(name).gameObject;
        // The trailing spaces in these prefixes mean only names starting "Beam " or "Intro "
        // match, not every FX or UI prefab.
        if (path.StartsWith("Prefabs/FX/Beam ")) return () => Beam(name);
        if (path.StartsWith("Prefabs/UI/Intro ")) return () => Intro(path, name);
        if (path.StartsWith("Prefabs/UI/VR Power Bombard")) return () => BombardHud(name);
        if (path.StartsWith("Prefabs/UI/VR Power Mass Transit")) return () => MassTransitHud(name);
        return null;
    }

    // An EntityLink root with one more component (a hazard's Rigidbody flies without gravity).
    static T Entity<T>(string name) where T : Component
    {
        GameObject go = new GameObject(name);
        Add<EntityLink>(go);
        T c = Add<T>(go);
        // Only a Rigidbody component has its gravity turned off. Other component types are
        // returned as added.
        if (c is Rigidbody body)
        {
            body.useGravity = false;
        }
        return c;
    }

    // Shots are aimed from the launch point at the target; only ground-targeting (ballistic) shots leave along its
    // forward, pitched 45 degrees up.
    static GameObject Tower(string name)
    {
        GameObject go = new GameObject(name);
        TowerEntityLink link = Add<TowerEntityLink>(go);
        link.TurretRootTransform = Make("Turret", go.transform, Zero).transform;
        link.LaunchPoints = LaunchPoint(link.TurretRootTransform, new Vector3(0, 0.5f, 0.5f));
        // A -45 degree turn about X tilts the origin's forward upward in Unity's left-handed axes.
        link.LaunchPoints[0].LaunchOrigin.localRotation = Quaternion.Euler(-45, 0, 0);
        Add<EntityUpgradeVisuals>(go);
        return go;
    }

    static GameObject Vehicle(string name)
    {
        GameObject go = new GameObject(name);
        // The "Unit" layer must be registered in Setup.
        go.layer = LayerMask.NameToLayer("Unit");
        EntityLink link = Add<EntityLink>(go);
        Rigidbody body = Add<Rigidbody>(go);
        // The body is kinematic without gravity, so it moves only where the game places it.
        body.isKinematic = true;
        body.useGravity = false;
        Add<SphereCollider>(go).radius = 0.75f;
        link.RootVisual = Make("Visual", go.transform, Zero).transform;
        // Two attach points, 1 ahead and 1 behind along z, each 2.5 below the vehicle.
        link.AttachTransforms = new[] { Attach(go.transform, 1), Attach(go.transform, -1) };
        link.ShieldObject = Mesh("Shield", go.transform, Zero).gameObject;
        SelectableUnit select = Pick<SelectableUnit>("Select", go.transform, Zero, "Hack");
        // The health bar and hack reticle are cached assets, so every vehicle type refers to the
        // same prefab objects.
        select.HealthBarPrefab = Asset("Health bar", HealthBar);
        select.HackReticlePrefab = Asset("Hack reticle", () => Inactive(Text("Hack reticle", null, Zero, "Hack").gameObject));
        return go;
    }

    // A carrier hangs what it carries 2.5 below; a hit on the carried one jolts the attach point's Rigidbody.
    static Transform Attach(Transform parent, float z)
    {
        Rigidbody body = Add<Rigidbody>(Make("Attach", parent, new Vector3(0, -2.5f, z)));
        body.isKinematic = true;
        body.useGravity = false;
        return body.transform;
    }

    // A projectile that explodes on the ground falls to it; the others fly straight.
    static GameObject Projectile(string path, string name)
    {
        Rigidbody body = Entity<Rigidbody>(name);
        // The proto whose PrefabName equals this path decides gravity. If none matches, or the
        // match is not a CProjectileProto, the shot flies without gravity.
        CProjectileProto proto = CGame.GameDB.GetProtos<CEntityProto>().Values.FirstOrDefault(e => e.PrefabName == path) as CProjectileProto;
        body.useGravity = proto != null && proto.CollideWithGround;
        Add<Projectile>(body.gameObject);
        // A second, trigger sphere of radius 0.25 registers hits without physical collisions.
        SphereCollider trigger = Add<SphereCollider>(body.gameObject);
        trigger.isTrigger = true;
        trigger.radius = 0.25f;
        return body.gameObject;
    }

    static GameObject Drone(string name)
    {
        GameObject go = new GameObject(name);
        Add<EntityLink>(go).LaunchPoints = LaunchPoint(go.transform, Vector3.forward * 0.5f);
        // A pick target with no commands, so a drone can be gazed at but sends no command.
        Pick<SelectableUnit>("Select", go.transform, Zero);
        return go;
    }

    static GameObject Beam(string name)
    {
        GameObject go = new GameObject(name);
        Add<LineRenderer>(go);
        // Three upgrade levels, each with a 14 m beam.
        Add<RailgunTowerBeamFX>(go).LengthsByUpgrade = new float[] { 14, 14, 14 };
        return go;
    }

    static GameObject HackingBeam()
    {
        GameObject go = new GameObject("FX hacking beam");
        Add<BeamFX>(go);
        // The line renderer is on a child, while BeamFX is on the root.
        Add<LineRenderer>(Make("Line", go.transform, Zero));
        return go;
    }

    // The briefing types out the map's description above the road.
    static GameObject Intro(string path, string name)
    {
        GameObject go = new GameObject(name);
        Add<UIMapIntro>(go);
        // Matches either a map's intro or its endless intro. If no map names this path, the text
        // falls back to the prefab's own name.
        CMapProto map = CGame.GameDB.GetProtos<CMapProto>().Values.FirstOrDefault(m => m.IntroPrefab == path || m.EndlessIntroPrefab == path);
        string text = map == null ? name : map.GetDisplayName() + "\n" + map.Description;
        // The typing effect reports completion to the intro root, where UIMapIntro sits.
        Add<TeletypeTMPro>(Text("Intro", go.transform, new Vector3(0, 2.5f, 0), text).gameObject).CompletionNotifyTarget = go;
        return go;
    }

    static GameObject BombardHud(string name)
    {
        GameObject go = new GameObject(name);
        UIVRPowerBombardHUD hud = Add<UIVRPowerBombardHUD>(go);
        MeshRenderer reticle = Mesh("Reticle", go.transform, Vector3.forward * 5);
        // The reticle's colour updater targets the "_TintColor" property on the reticle's own
        // material.
        Add<MaterialColorPropertyUpdater>(reticle.gameObject).PropertyName = "_TintColor";
        hud.ReticleTransforms = new[] { reticle.transform };
        hud.TimeRemainingText = Text("Bombard time", go.transform, new Vector3(0, -0.5f, 5));
        hud.ShotSocketTemplate = Make("Shot socket", go.transform, new Vector3(0, -0.8f, 5));
        hud.ShotTemplate = Make("Shot", go.transform, new Vector3(0, -0.8f, 5));
        hud.ButtonHelp = Make("Button help", go.transform, Zero);
        return go;
    }

    static GameObject MassTransitHud(string name)
    {
        GameObject go = new GameObject(name);
        UIVRPowerMassTransitHUD hud = Add<UIVRPowerMassTransitHUD>(go);
        hud.RotationRoot = Make("Rotation", go.transform, Zero).transform;
        // The ground reticle is a child of the rotation root, so it turns with it.
        hud.GroundReticleRoot = Make("Ground reticle", hud.RotationRoot, Zero).transform;
        return go;
    }

    static GameObject WorldCursor()
    {
        GameObject go = new GameObject("World Cursor");
        // The cursor carries a particle system on a child named "Energy full".
        Add<ParticleSystem>(Make("Energy full", go.transform, Zero));
        return go;
    }

    static GameObject EndlessResult()
    {
        GameObject go = new GameObject("FX completed endless map");
        UICompletedEndlessMap result = Add<UICompletedEndlessMap>(go);
        // The three labels are stacked 0.5 apart, from 2.5 down to 1.5 above the root.
        result.RoundsWavesLabel = Text("Endless waves", go.transform, new Vector3(0, 2.5f, 0));
        result.ScoreLabel = Text("Endless score", go.transform, new Vector3(0, 2, 0));
        result.NewRecordLabel = Text("Endless record", go.transform, new Vector3(0, 1.5f, 0), "New record").gameObject;
        return go;
    }

    static GameObject MedalAward()
    {
        GameObject go = new GameObject("Medal award");
        UIIngameMedalAward award = Add<UIIngameMedalAward>(go);
        award.StandardObject = Make("Standard", go.transform, Zero);
        Mesh("Medal", award.StandardObject.transform, Zero);
        award.DemoObject = Make("Demo", go.transform, Zero);
        return go;
    }

    static GameObject HealthBar()
    {
        GameObject go = new GameObject("Health bar");
        UIEntityHealthBar bar = Add<UIEntityHealthBar>(go);
        Add<FacePrimaryCamera>(go);
        // The bars are under ScaleRoot and the backgrounds under VisualRoot, so scaling a bar
        // leaves its background size unchanged.
        bar.VisualRoot = Make("Visual", go.transform, Vector3.up);
        bar.ScaleRoot = Make("Scale", bar.VisualRoot.transform, Zero).transform;
        bar.HealthBarObjectNormal = Make("Normal", bar.ScaleRoot, Zero);
        bar.HealthBarObjectArmored = Make("Armored", bar.ScaleRoot, Zero);
        bar.HealthBarBackgroundObjectNormal = Make("Normal background", bar.VisualRoot.transform, Zero);
        bar.HealthBarBackgroundObjectArmored = Make("Armored background", bar.VisualRoot.transform, Zero);
        return go;
    }

    static GameObject Flyout()
    {
        GameObject go = new GameObject("Flyout");
        UIFlyout flyout = Add<UIFlyout>(go);
        flyout.AmountTextLabel = Text("Credits flyout", go.transform, Zero);
        flyout.GainColor = Color.green;
        flyout.LossColor = Color.red;
        return go;
    }

    static UIProtoTowerDetails TowerCard(Transform parent)
    {
        // A null parent gives a free-standing card for prefab use, while the tooltips pass their
        // button or wave display. The lines below step 0.3 down.
        UIProtoTowerDetails card = Add<UIProtoTowerDetails>(Make("Tower card", parent, Zero));
        card.DisplayNameText = Text("Tower card name", card.transform, Zero);
        card.DescriptionText = Text("Tower card description", card.transform, Vector3.down * 0.3f);
        card.CostText = Text("Tower card cost", card.transform, Vector3.down * 0.6f);
        card.Level2DescriptionText = Text("Tower card level 2", card.transform, Vector3.down * 0.9f);
        card.Level3DescriptionText = Text("Tower card level 3", card.transform, Vector3.down * 1.2f);
        card.PowerText = Text("Tower card power", card.transform, Vector3.down * 1.5f);
        card.RangeText = Text("Tower card range", card.transform, Vector3.down * 1.8f);
        card.CooldownText = Text("Tower card cooldown", card.transform, Vector3.down * 2.1f);
        return card;
    }

    static UIProtoVehicleDetails VehicleCard(Transform parent)
    {
        UIProtoVehicleDetails card = Add<UIProtoVehicleDetails>(Make("Vehicle card", parent, Zero));
        card.DisplayNameText = Text("Vehicle card name", card.transform, Zero);
        card.DescriptionText = Text("Vehicle card description", card.transform, Vector3.down * 0.3f);
        card.ValueText = Text("Vehicle card value", card.transform, Vector3.down * 0.6f);
        card.ValueIcon = Make("Value icon", card.transform, Vector3.down * 0.6f);
        return card;
    }

    static GameObject TowerButton()
    {
        // Tower buttons send "Select" on A and have no main label. Name and cost are separate
        // texts above and below.
        UITowerSelectButton button = Button<UITowerSelectButton>("Tower button", null, Zero, "Select", null);
        button.TowerName = Text("Tower name", button.transform, Vector3.up * 0.3f);
        button.TowerCost = Text("Tower cost", button.transform, Vector3.down * 0.3f);
        button.VisualAttachAnchor = Make("Visual", button.transform, Zero).transform;
        button.TowerTooltip = TowerCard(button.transform);
        // The tooltip sits 1.5 above the button and starts inactive.
        button.TowerTooltip.transform.localPosition = Vector3.up * 1.5f;
        Inactive(button.TowerTooltip.gameObject);
        button.SelectedVisual = Make("Selected", button.transform, Zero);
        button.HoveredObject = Make("Hovered", button.transform, Zero);
        button.HoveredLabel = Text("Tower button hint", button.HoveredObject.transform, Vector3.down * 0.6f);
        return button.gameObject;
    }

    // Reticle prefabs are saved inactive: their Selectable shows them.
    static GameObject SellUpgradeReticle()
    {
        GameObject go = new GameObject("Sell upgrade reticle");
        UISellUpgradeReticle r = Add<UISellUpgradeReticle>(go);
        r.BaseVisualObject = Make("Base", go.transform, Zero);
        r.SellTowerObject = Make("Sell", go.transform, Zero);
        r.SellCostLabel = Text("Sell value", r.SellTowerObject.transform, Vector3.left * 0.5f);
        r.ConfirmSellTowerObject = Text("Confirm sell", go.transform, Vector3.left * 0.5f, "Sell? Y").gameObject;
        r.UpgradeTowerObject = Make("Upgrade", go.transform, Zero);
        r.UpgradeCostLabel = Text("Upgrade cost", r.UpgradeTowerObject.transform, Vector3.right * 0.5f);
        r.TowerInfoObject = Make("Info", go.transform, Zero);
        r.TowerNameText = Text("Tower", r.TowerInfoObject.transform, Vector3.up * 0.5f);
        return Inactive(go);
    }

    static GameObject BreakIceReticle()
    {
        GameObject go = new GameObject("Break ice reticle");
        UIBreakIceReticle r = Add<UIBreakIceReticle>(go);
        r.RootVisualObject = Make("Visual", go.transform, Zero);
        r.BreakCostLabel = Text("Break ice cost", r.RootVisualObject.transform, Vector3.up * 0.5f);
        return Inactive(go);
    }

    static GameObject PlacementReticle()
    {
        GameObject go = new GameObject("Placement reticle");
        TowerPlacementVisual r = Add<TowerPlacementVisual>(go);
        // One hologram per eTowerType value, so each tower type the enum lists has a placement
        // preview.
        r.PlacementLinks = ((eTowerType[])Enum.GetValues(typeof(eTowerType)))
            .Select(t => new CPlacementLink { TowerType = t, HoloObject = Make("Hologram " + t, go.transform, Zero) }).ToArray();
        r.AerialRangeIndicatorRenderer = Mesh("Aerial range", go.transform, Zero);
        r.AerialRangeIndicatorObject = r.AerialRangeIndicatorRenderer.gameObject;
        // A Projector draws the ground range indicator, and a mesh shows aerial range.
        r.RangeIndicatorProjector = Add<Projector>(Make("Range", go.transform, Zero));
        r.TowerInfoObject = Make("Info", go.transform, Zero);
        r.TowerNameText = Text("Placing", r.TowerInfoObject.transform, Vector3.up * 0.5f);
        r.TowerCostText = Text("Placing cost", r.TowerInfoObject.transform, Vector3.up * 0.2f);
        r.GamepadHelpObject = Make("Gamepad help", r.TowerInfoObject.transform, Zero);
        return Inactive(go);
    }
}
