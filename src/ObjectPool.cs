using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses copies of prefabs: Recycle turns a copy off and keeps it, and the next Spawn of the same
/// prefab turns it back on instead of making a new one.
/// </summary>
public static class ObjectPool
{
    private static Dictionary<GameObject, Stack<GameObject>> pool = new Dictionary<GameObject, Stack<GameObject>>();
    private static Dictionary<GameObject, GameObject> prefabs = new Dictionary<GameObject, GameObject>();

    public static GameObject Spawn(GameObject prefab)
    {
        return Spawn(prefab, null);
    }

    public static GameObject Spawn(GameObject prefab, Vector3 position)
    {
        GameObject go = Spawn(prefab, null);
        go.transform.position = position;
        return go;
    }

    public static GameObject Spawn(GameObject prefab, Transform parent)
    {
        GameObject go = null;
        if (pool.TryGetValue(prefab, out Stack<GameObject> stack))
        {
            // Copies destroyed with their scene are dropped on the way.
            while (go == null && stack.Count > 0)
            {
                go = stack.Pop();
            }
        }

        if (go == null)
        {
            go = parent == null ? Object.Instantiate(prefab) : Object.Instantiate(prefab, parent);
            prefabs[go] = prefab;
        }
        else
        {
            go.transform.SetParent(parent);
        }

        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// An object that did not come from Spawn is only turned off.
    /// </summary>
    public static void Recycle(GameObject go)
    {
        go.SetActive(false);
        if (prefabs.TryGetValue(go, out GameObject prefab))
        {
            if (!pool.ContainsKey(prefab))
            {
                pool[prefab] = new Stack<GameObject>();
            }
            pool[prefab].Push(go);
        }
    }
}
