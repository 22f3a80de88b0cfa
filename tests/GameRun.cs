// Starts the game afresh through the host (as the player does) and reads its state.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class GameRun
{
    static readonly string Root = Path.Combine(Path.GetTempPath(), "vrtd-tests-" + Environment.ProcessId);

    static GameRun()
    {
        AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (Directory.Exists(Root)) Directory.Delete(Root, true); };
    }

    public static CGame Game => CGame.Instance;
    public static CMap Map => CGame.Instance.CurrentMap;
    public static CPlayer P => CGame.Instance.Player;
    public static int Credits => (int)P.GetCurrency(eCurrencyType.Credits).Amount;
    public static float Health => P.StatElement.GetStat<CStatHealth>().Value;
    public static string Scene => SceneManager.GetActiveScene().name;

    public static string NewProfile() => Path.Combine(Root, Guid.NewGuid().ToString("N"));

    // From the launcher to the hub's main menu; edit, if given, changes the profile that the start reads.
    public static string Start(string profile = null, Action<CProgressionElement> edit = null)
    {
        profile = profile ?? NewProfile();
        if (edit != null)
        {
            Start(profile);
            edit(P.ProgressionElement);
            Game.SaveProfile();
        }
        Player.Reset();
        typeof(CGame).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        CResourceCache.Clear();
        SimTime.Reset();
        Host.Setup(profile);
        Host.Run(5);
        Assert.Equal("hub", Scene);
        return profile;
    }

    public static void Press(string target, string button = "A")
    {
        Assert.True(Host.Look(target), "no " + target);
        Selectable looked = CPlayerController.CurrentSelectable;
        Assert.True(looked != null && (looked.name == target || target.StartsWith(looked.transform.parent.name)), target + " not selected");
        Host.Press(button);
    }

    // From the hub through the loading scene to the map, its briefing dismissed.
    public static void Launch(string map = "Map01", bool endless = false)
    {
        Press("GoToMaps");
        Host.Run(1);
        if (endless)
        {
            Press(map + " Endless");
        }
        Press(map);
        Host.Run(5);
        Assert.Equal(CGame.GameDB.GetProto<CMapProto>(map).SceneName, Scene);
        if (Object.FindObjectOfType<UIMapIntro>() != null)
        {
            Host.Press("Start");
        }
    }

    public static bool Shows(string text) => Host.Screen().Any(l => l.Contains(text));

    // What the game prints while run runs (Debug.Log, CLog, caught exceptions).
    public static string Output(Action run)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            run();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    public static TowerSocket Socket(int n) => Object.FindObjectsOfType<TowerSocket>().First(s => s.name == "Socket " + n);

    // Runs until the condition holds, at most the given game seconds.
    public static bool RunUntil(Func<bool> done, float seconds)
    {
        for (int i = (int)(seconds * 10); i > 0 && !done(); i--)
        {
            Host.Run(0.1f);
        }
        return done();
    }

    public static CEntity Creep(string proto) => Game.CreepEntities.FirstOrDefault(e => !e.Dead && e.GetProto().Name == proto);
}
