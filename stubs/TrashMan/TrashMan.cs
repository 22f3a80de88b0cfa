// Stand-in for TrashMan (object pool): spawn/despawn by Object.Instantiate and SetActive, pool kept statically per prefab.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrashMan : MonoBehaviour
{
    /// <summary>
    /// Free lists here grow without bound: there is no preallocation, hard limit or culling of idle
    /// instances, all of which TrashMan's recycle bins can be configured to do.
    /// </summary>
    static readonly Dictionary<GameObject, List<GameObject>> sFree = new Dictionary<GameObject, List<GameObject>>(ReferenceEqualityComparer.Instance);
    static readonly Dictionary<GameObject, GameObject> sPrefabOf = new Dictionary<GameObject, GameObject>(ReferenceEqualityComparer.Instance);
    static TrashMan sRunner;

    // Without a position/rotation the prefab's own pose is kept.
    public static GameObject spawn(GameObject go, Vector3? position = null, Quaternion? rotation = null)
    {
        if (go == null)
        {
            return null;
        }
        Vector3 pos = position ?? go.transform.position;
        Quaternion rot = rotation ?? go.transform.rotation;
        List<GameObject> free;
        if (sFree.TryGetValue(go, out free))
        {
            while (free.Count > 0)
            {
                GameObject inst = free[free.Count - 1];
                free.RemoveAt(free.Count - 1);
                if (inst == null)
                {
                    sPrefabOf.Remove(inst);
                    continue;
                }
                inst.transform.position = pos;
                inst.transform.rotation = rot;
                inst.SetActive(true);
                return inst;
            }
        }
        if (sPrefabOf.Count % 256 == 255)
        {
            foreach (GameObject k in new List<GameObject>(sPrefabOf.Keys))
            {
                if (k == null)
                {
                    sPrefabOf.Remove(k);
                }
            }
        }
        GameObject made = (GameObject)Instantiate(go, pos, rot);
        sPrefabOf[made] = go;
        return made;
    }

    // An object the pool did not make is destroyed.
    public static void despawn(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        GameObject prefab;
        if (!sPrefabOf.TryGetValue(go, out prefab))
        {
            Destroy(go);
            return;
        }
        List<GameObject> free;
        if (!sFree.TryGetValue(prefab, out free))
        {
            sFree[prefab] = free = new List<GameObject>();
        }
        if (!free.Contains(go))
        {
            go.SetActive(false);
            free.Add(go);
        }
    }

    public static void despawnAfterDelay(GameObject go, float delayInSeconds)
    {
        if (sRunner == null)
        {
            GameObject r = new GameObject("TrashMan");
            DontDestroyOnLoad(r);
            sRunner = r.AddComponent<TrashMan>();
        }
        sRunner.StartCoroutine(DespawnLater(go, delayInSeconds));
    }

    static IEnumerator DespawnLater(GameObject go, float delay)
    {
        yield return new WaitForSeconds(delay);
        despawn(go);
    }
}
