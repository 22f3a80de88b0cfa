// Stand-in for the Unity engine (UnityEngine): scenes (SceneManager, Scene, AsyncOperation) and Resources.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0 }

    public struct Scene
    {
        internal readonly SceneData d;
        internal Scene(SceneData d) { this.d = d; }
        public string name => d?.name ?? "";
        public bool isLoaded => d != null && d.loaded;
    }

    public class SceneManager
    {
        internal static SceneData active = new SceneData("", true), ddol = new SceneData("DontDestroyOnLoad", true);
        static string pending;
        static bool loading;
        static readonly List<AsyncOperation> ops = new List<AsyncOperation>();

        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene(active);

        /// <summary>
        /// When called outside a frame and while no load is running, the new scene loads at once.
        /// Otherwise it waits for EndOfFrame. Unity always completes LoadScene on the next frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            if (!Player.scenes.ContainsKey(sceneName)) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings"); return; }
            if (Player.inFrame || loading) pending = sceneName;
            else Load(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Player.scenes.ContainsKey(sceneName)) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings"); return null; }
            var op = new AsyncOperation { scene = sceneName };
            ops.Add(op);
            return op;
        }

        internal static void EndOfFrame()
        {
            if (pending != null) { string s = pending; pending = null; Load(s); }
            foreach (var op in ops.ToArray())
            {
                if (op.progress < 0.9f) op.progress = Math.Min(0.9f, op.progress + 0.3f);
                else if (op.allowSceneActivation)
                {
                    ops.Remove(op);
                    Load(op.scene);
                    op.progress = 1; op.isDone = true;
                }
            }
        }

        static void Load(string name)
        {
            foreach (var g in Player.objects.ToArray())
                if (!g.destroyed && g.transform.par == null && g.scn != null && g.scn != ddol) Player.DestroyNow(g);
            active.loaded = false;
            loading = true;
            var s = active = new SceneData(name, true);
            var before = new HashSet<GameObject>(Player.objects);
            Player.defer++;
            try { Player.scenes[name](); }
            catch (Exception e) { Debug.LogException(e); }
            finally { Player.defer--; }
            try
            {
                foreach (var g in Player.objects.ToArray())
                    if (g.transform.par == null && !before.Contains(g)) Player.Activate(g);
                if (sceneLoaded != null)
                    foreach (Events.UnityAction<Scene, LoadSceneMode> h in sceneLoaded.GetInvocationList())
                        try { h(new Scene(s), LoadSceneMode.Single); }
                        catch (Exception e) { Debug.LogException(e); }
            }
            finally { loading = false; }
        }

        internal static void Clear()
        {
            active = new SceneData("", true); ddol = new SceneData("DontDestroyOnLoad", true);
            pending = null; loading = false; ops.Clear(); sceneLoaded = null;
        }
    }

    internal sealed class SceneData
    {
        public readonly string name;
        public bool loaded;
        public SceneData(string name, bool loaded) { this.name = name; this.loaded = loaded; }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class Resources
    {
        public static Object Load(string path) => Player.LoadAsset(path);
        /// <summary>
        /// The request here is already done, with its asset, when it is returned. In Unity,
        /// LoadAsync finishes in a later frame.
        /// </summary>
        public static ResourceRequest LoadAsync(string path) => new ResourceRequest { asset = Load(path), isDone = true, progress = 1 };
        /// <summary>
        /// Nothing is unloaded here and the operation is finished at once. Unity unloads assets
        /// that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1 };
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Player.Find<T>(true).ToArray();
    }
}
