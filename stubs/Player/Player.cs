// Stands in for the Unity player: boots the game's kept objects, builds each scene from the scene
// table, runs frames on the engine stand-in and takes a person's commands from standard input
// (wait, click, key, touch, show). Tests boot and drive the game through this same class.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Player
{
    //---------------------------------------------------------------------------------------
    /// <summary>A fresh engine, the screen size, the scene table and the objects the first scene holds,
    /// kept across scenes. Frames run through Wait and the other commands.</summary>
    public static void Boot(int width = 1080, int height = 1920)
    {
        Engine.Reset();
        Screen.width = width;
        Screen.height = height;
        Engine.sceneBuilder = BuildScene;

        Keep(Root<App>());
        Keep(Root<WindowsManager>());
        Keep(Root<ScenesManager>());
        Keep(Root<AdsManager>());
        Keep(Root<PurchaseManager>());
        Keep(Root<AppsFlyerManager>());
        GameObject houseAds = new GameObject("InterstitialHouseAds") { tag = "interstitial_house_ads" };
        Keep(houseAds.AddComponent<InterstitialHouseAds>());
    }

    static T Root<T>() where T : Component { return new GameObject(typeof(T).Name).AddComponent<T>(); }
    static void Keep(Component c) { UnityEngine.Object.DontDestroyOnLoad(c.gameObject); }

    // The scene table: each scene's root object is named after its class.
    static void BuildScene(string name)
    {
        switch (name)
        {
            case "Logo": Root<Logo>(); break;
            case "Lobby": Root<Lobby>(); break;
            case "EpisodesList": Root<EpisodesList>(); break;
            case "LevelsList": Root<LevelsList>(); break;
            case "About": break;
            case "Level":
                Root<Level>();
                Root<Tutorial>();
                GameObject adjuster = new GameObject("LevelCamerasAdjuster");
                GameObject camera = new GameObject("Camera") { tag = "MainCamera" };
                camera.transform.SetParent(adjuster.transform, false);
                camera.AddComponent<Camera>();
                adjuster.AddComponent<LevelCamerasAdjuster>();
                break;
            default: Console.WriteLine("error: no scene named " + name); break;
        }
    }

    //---------------------------------------------------------------------------------------
    /// <summary>Runs frames for that many simulated seconds (60 a second).</summary>
    public static void Wait(float seconds)
    {
        for (int i = (int)Math.Round(seconds * 60); i > 0; i--) Engine.Frame();
    }

    /// <summary>The first active scene object of that name (depth first, in sibling order), or null.</summary>
    public static GameObject Find(string objectName) { return Engine.Walk().FirstOrDefault(g => g.name == objectName); }

    /// <summary>Calls the public parameterless method on a component of the active object of that name,
    /// at the start of one frame, as a button does. False (and an error line) when there is none.</summary>
    public static bool Click(string objectName, string method)
    {
        GameObject[] found = Engine.Walk().Where(g => g.name == objectName).ToArray();
        if (found.Length == 0) return Fail("no active object named " + objectName);
        foreach (Component c in found.SelectMany(g => g.components))
        {
            MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
            if (m == null) continue;
            Engine.NextFrame(() => m.Invoke(c, null));
            Engine.Frame();
            return true;
        }
        return Fail("no public method " + method + " on " + objectName);
    }

    /// <summary>The key (a KeyCode name) is down for one frame.</summary>
    public static bool Key(string keyCodeName)
    {
        if (!Enum.TryParse(keyCodeName, out KeyCode key) || char.IsDigit(keyCodeName[0])) return Fail("unknown key " + keyCodeName);
        Input.PressKey(key);
        Engine.Frame();
        return true;
    }

    /// <summary>The finger goes down, moves or goes up at screen pixel x,y (origin bottom left), one frame.</summary>
    public static bool Touch(string phase, float x, float y)
    {
        int p = Array.IndexOf(new[] { "down", "move", "up" }, phase);
        if (p < 0) return Fail("unknown touch phase " + phase);
        Input.Touch(p, x, y);
        Engine.Frame();
        return true;
    }

    /// <summary>The scene's name, the open windows and the tree of active objects: `name [GameClass, ..]
    /// at X,Y "text"`, two spaces of indent a level.</summary>
    public static string Show()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("scene: ").Append(SceneManager.GetActiveScene().name).Append('\n');
        sb.Append("windows:");
        if (WindowsManager.instance != null && WindowsManager.GetOpenedWindows().Count > 0)
        {
            sb.Append(' ').Append(string.Join(", ", WindowsManager.GetOpenedWindows().Select(w => w.type)));
        }
        sb.Append('\n');
        foreach (Transform root in Engine.roots.ToArray()) Tree(sb, root.gameObject, 0);
        return sb.ToString();
    }

    static void Tree(StringBuilder sb, GameObject go, int depth)
    {
        if (!go.activeSelf) return;
        sb.Append(' ', depth * 2).Append(go.name);
        string[] classes = go.components.Where(c => c.GetType().Assembly == typeof(App).Assembly).Select(c => c.GetType().Name).ToArray();
        if (classes.Length > 0) sb.Append(" [").Append(string.Join(", ", classes)).Append(']');
        // Where to touch it: the screen pixel of a game object that is not at the origin.
        if (classes.Length > 0 && go.transform.position != Vector3.zero && Camera.main != null)
        {
            Vector3 pixel = Camera.main.WorldToScreenPoint(go.transform.position);
            sb.Append(" at ").Append(Mathf.RoundToInt(pixel.x)).Append(',').Append(Mathf.RoundToInt(pixel.y));
        }
        string text = go.components.OfType<Text>().Select(t => t.text).Concat(go.components.OfType<TextMesh>().Select(t => t.text)).FirstOrDefault();
        if (!string.IsNullOrEmpty(text)) sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
        sb.Append('\n');
        for (int i = 0; i < go.transform.childCount; i++) Tree(sb, go.transform.GetChild(i).gameObject, depth + 1);
    }

    //---------------------------------------------------------------------------------------
    /// <summary>Runs one command line; false (and an error line) when it is unknown or fails. Blank lines
    /// and lines starting with # are skipped.</summary>
    public static bool Run(string commandLine)
    {
        string[] p = commandLine.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (p.Length == 0 || p[0].StartsWith("#")) return true;
        switch (p[0])
        {
            case "wait" when p.Length == 2 && Number(p[1], out float s): Wait(s); return true;
            case "click" when p.Length == 3: return Click(p[1], p[2]);
            case "key" when p.Length == 2: return Key(p[1]);
            case "touch" when p.Length == 4 && Number(p[2], out float x) && Number(p[3], out float y): return Touch(p[1], x, y);
            case "show" when p.Length == 1: Console.Write(Show()); return true;
        }
        return Fail("unknown command: " + commandLine.Trim());
    }

    static bool Number(string s, out float value) { return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value); }

    static bool Fail(string message)
    {
        Console.WriteLine("error: " + message);
        return false;
    }

    //---------------------------------------------------------------------------------------
    static int Main(string[] args)
    {
        int width = 1080, height = 1920;
        for (int i = 0; i < args.Length; i++)
        {
            string[] size = args[i] == "--screen" && i + 1 < args.Length ? args[++i].Split('x') : null;
            if (size == null || size.Length != 2 || !int.TryParse(size[0], out width) || !int.TryParse(size[1], out height) || width <= 0 || height <= 0)
            {
                Console.Error.WriteLine("usage: Player [--screen WxH]   (commands on standard input: wait S, click NAME METHOD, key KEY, touch down|move|up X Y, show)");
                return 2;
            }
        }
        Boot(width, height);
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null) Run(line);
        return 0;
    }
}
