// Stand-in for Pool Manager: a real pool per prefab. Destroy deactivates a pooled instance and keeps it; Instantiate
// reuses one (its OnEnable runs again) or clones the prefab.
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPoolController
{
    // Free (inactive) instances per prefab, and the prefab each pooled instance came from.
    static readonly Dictionary<GameObject, List<GameObject>> mFree = new Dictionary<GameObject, List<GameObject>>(ReferenceEqualityComparer.Instance);
    static readonly Dictionary<GameObject, GameObject> mPrefabOf = new Dictionary<GameObject, GameObject>(ReferenceEqualityComparer.Instance);

    static ObjectPoolController()
    {
        EngineHost.Resetting += () => { mFree.Clear(); mPrefabOf.Clear(); };
    }

    public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        var free = FreeList(prefab);
        if (free.Count > 0)
        {
            var go = free[free.Count - 1];
            free.RemoveAt(free.Count - 1);
            go.transform.position = position;
            go.transform.rotation = rotation;
            go.SetActive(true);
            return go;
        }
        var clone = (GameObject)Object.Instantiate(prefab, position, rotation);
        Track(clone, prefab);
        return clone;
    }

    // A pooled instance is deactivated and kept for reuse; any other object is destroyed.
    public static void Destroy(GameObject obj)
    {
        if (obj == null) return;
        GameObject prefab;
        if (!mPrefabOf.TryGetValue(obj, out prefab)) { Object.Destroy(obj); return; }
        obj.SetActive(false);
        var free = FreeList(prefab);
        if (!free.Contains(obj)) free.Add(obj);
    }

    // Makes sure at least count inactive instances of the prefab are ready. They are cloned from the prefab
    // while it is inactive, so their Awake waits for their first use.
    public static void Preload(GameObject prefab, int count = 1)
    {
        var free = FreeList(prefab);
        if (free.Count >= count) return;
        var wasActive = prefab.activeSelf;
        prefab.SetActive(false);
        try
        {
            while (free.Count < count)
            {
                var clone = (GameObject)Object.Instantiate(prefab);
                Track(clone, prefab);
                free.Add(clone);
            }
        }
        finally { prefab.SetActive(wasActive); }
    }

    // The prefab's free instances, without the destroyed ones.
    static List<GameObject> FreeList(GameObject prefab)
    {
        List<GameObject> free;
        if (!mFree.TryGetValue(prefab, out free)) mFree[prefab] = free = new List<GameObject>();
        free.RemoveAll(go => go == null);
        return free;
    }

    static void Track(GameObject instance, GameObject prefab)
    {
        var dead = new List<GameObject>();
        foreach (var go in mPrefabOf.Keys) if (go == null) dead.Add(go);
        foreach (var go in dead) mPrefabOf.Remove(go);
        mPrefabOf[instance] = prefab;
    }
}
