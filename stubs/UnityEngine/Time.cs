// Stand-in for the Unity engine (UnityEngine): Time, driven by Player.Frame.
namespace UnityEngine
{
    public class Time
    {
        internal static double t, ft, unscaledT;
        internal static float dt;
        internal static bool inFixed;

        public static float time => (float)(inFixed ? ft : t);
        public static float deltaTime => inFixed ? fixedDeltaTime : dt;
        /// <summary>
        /// Unity's default Fixed Timestep project setting is 0.02 s; here it starts at 1/60 s.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = 1 / 60f;
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup => (float)unscaledT;
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }

        internal static void Clear()
        {
            t = ft = unscaledT = 0; dt = 0; inFixed = false;
            fixedDeltaTime = 1 / 60f; unscaledDeltaTime = 0; timeScale = 1;
        }
    }
}
