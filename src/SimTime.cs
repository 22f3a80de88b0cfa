/*
 * Clock reads pass straight to Unity's Time, while Pause, Resume, ToggleFastForward and Reset each
 * change a flag and then recompute Time.timeScale through ApplyTimeScale.
 */
using UnityEngine;

/// <summary>
/// Game clock over Time.timeScale: 0 while paused, 2 in fast-forward, else 1, passed through
/// GameHook.TimeScaleHandler.
/// </summary>
public static class SimTime
{
    public static float time            { get { return Time.time; } }
    public static float deltaTime       { get { return Time.deltaTime; } }
    public static float deltaFixedTime  { get { return Time.fixedDeltaTime; } }
    /// <summary>
    /// Unscaled, so it keeps advancing while paused.
    /// </summary>
    public static float deltaRealtime   { get { return Time.unscaledDeltaTime; } }

    public static bool paused           { get; private set; }
    public static bool fastForward      { get; private set; }

    public static void Pause()
    {
        paused = true;
        ApplyTimeScale();
    }

    public static void Resume()
    {
        paused = false;
        ApplyTimeScale();
    }

    public static void ToggleFastForward()
    {
        fastForward = !fastForward;
        ApplyTimeScale();
    }

    public static void Reset()
    {
        paused = false;
        fastForward = false;
        ApplyTimeScale();
    }

    private static void ApplyTimeScale()
    {
        // Pause wins over fast-forward: paused with fast-forward on gives 0, and Resume then
        // restores 2, since only Reset clears fast-forward.
        float scale = paused ? 0f : (fastForward ? 2f : 1f);
        // With no GameHook instance the computed scale is applied unchanged; otherwise the handler
        // may rewrite it by ref first.
        if (GameHook.Instance != null)
        {
            GameHook.Instance.TimeScaleHandler(ref scale);
        }
        Time.timeScale = scale;
    }
}
