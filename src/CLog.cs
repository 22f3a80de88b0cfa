/*
 * Sends warnings and errors to the Unity console, running string.Format only when arguments are
 * passed.
 */
using UnityEngine;

public static class CLog
{
    public static void Warn(string format, params object[] args)
    {
        Debug.LogWarning(Format(format, args));
    }

    public static void Error(string format, params object[] args)
    {
        Debug.LogError(Format(format, args));
    }

    private static string Format(string format, object[] args)
    {
        // With no arguments the text is logged as is, so braces in it need no escaping.
        if (args == null || args.Length == 0)
        {
            return format;
        }
        return string.Format(format, args);
    }
}
