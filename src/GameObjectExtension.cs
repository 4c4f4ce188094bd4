/*
 * Extension helpers on GameObject and Transform that get or add a component, search descendants
 * breadth-first by name, destroy every child, and lazily walk the components of a hierarchy. None
 * of them keeps state between calls.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GameObjectExtension
{
    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        // A new component is added only when none of type T is attached, so repeated calls return
        // the same instance.
        if (component == null)
        {
            component = go.AddComponent<T>();
        }
        return component;
    }

    /// <summary>
    /// The shallowest descendant (active or not) with that name, or null.
    /// </summary>
    public static GameObject FindChildByName(this GameObject go, string name)
    {
        // The search goes breadth-first, so a whole depth is checked before anything deeper. A
        // match at depth 1 beats one at depth 3, and among siblings the lowest child index wins.
        // The root itself is never compared.
        var queue = new Queue<Transform>();
        queue.Enqueue(go.transform);
        while (queue.Count > 0)
        {
            Transform parent = queue.Dequeue();
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.name == name)
                {
                    return child.gameObject;
                }
                queue.Enqueue(child);
            }
        }
        return null;
    }

    public static void DeleteAllChildren(this GameObject go)
    {
        Transform parent = go.transform;
        // Unity defers Destroy, so childCount stays the same while this loop runs.
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            Object.Destroy(parent.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Components of type T on this transform and all its descendants, enumerated lazily.
    /// </summary>
    public static IEnumerable<T> GetEnumeratorComponentsInSelfChildren<T>(this Transform transform) where T : Component
    {
        // Pre-order walk: a transform's own components come first, then child 0's whole subtree,
        // then child 1's.
        foreach (T component in transform.GetComponents<T>())
        {
            yield return component;
        }
        for (int i = 0; i < transform.childCount; i++)
        {
            foreach (T component in transform.GetChild(i).GetEnumeratorComponentsInSelfChildren<T>())
            {
                yield return component;
            }
        }
    }
}
