/*
 * Caches Resources.Load results by path for the life of the process, until Clear empties the map.
 */
using System.Collections.Generic;
using UnityEngine;

public class CResourceCache {
    static Dictionary<string, UnityEngine.Object> mResourceMap = new Dictionary<string, UnityEngine.Object>();
    public static bool Preloading { get; set; }

    public static UnityEngine.Object Load(string path) {
        if(string.IsNullOrEmpty(path)) {
            return null;
        }

        UnityEngine.Object result;
        if (!mResourceMap.TryGetValue(path, out result)) {
            result = Resources.Load(path);
            // A failed load stores null too, so the same path is not loaded again until Clear.
            mResourceMap[path] = result;
        }

        return result;
    }

    public static void Clear() {
        mResourceMap.Clear();
    }
}
