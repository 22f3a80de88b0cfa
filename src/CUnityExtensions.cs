/*
 * Unity helpers: null-tolerant wrappers for coroutines, activation and array reads, hierarchy
 * walks for tags and layers, a signed angle, and color conversions.
 */
using UnityEngine;

public static class CUnityExtensions
{
    public static void SafeStopCoroutine(MonoBehaviour owner, Coroutine routine)
    {
        if (owner != null && routine != null)
        {
            owner.StopCoroutine(routine);
        }
    }

    public static float AngleDegreesSigned(Vector3 from, Vector3 to, Vector3 axis)
    {
        float angle = Vector3.Angle(from, to);
        // The sign follows the cross product along axis. Turning from +X to +Z about +Y gives a
        // cross product pointing down, so the result is -90.
        return Vector3.Dot(axis, Vector3.Cross(from, to)) < 0f ? -angle : angle;
    }

    public static bool AnyParentContainsTag(this GameObject go, string tag)
    {
        // The walk starts with the object itself, so a tag on go counts as well.
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            if (t.gameObject.tag == tag)
            {
                return true;
            }
        }
        return false;
    }

    public static T SafeGet<T>(this T[] array, int index)
    {
        // A null array or an out-of-range index gives default(T) instead of throwing.
        if (array == null || index < 0 || index >= array.Length)
        {
            return default(T);
        }
        return array[index];
    }

    public static void SafeSetActive(this GameObject go, bool active)
    {
        if (go != null)
        {
            go.SetActive(active);
        }
    }

    public static void SetLayerRecursively(this GameObject go, int layer)
    {
        go.layer = layer;
        for (int i = 0; i < go.transform.childCount; ++i)
        {
            // Recurses depth-first through every descendant.
            go.transform.GetChild(i).gameObject.SetLayerRecursively(layer);
        }
    }

    public static void SetEmissionEnabled(this ParticleSystem ps, bool enabled)
    {
        // The emission module is a struct handle, but setting enabled on this local copy still
        // changes the particle system.
        ParticleSystem.EmissionModule emission = ps.emission;
        emission.enabled = enabled;
    }

    public static Vector4 ToVector4(this Color color)
    {
        return new Vector4(color.r, color.g, color.b, color.a);
    }

    public static Color WithAlpha(this Color color, float alpha)
    {
        return new Color(color.r, color.g, color.b, alpha);
    }
}
