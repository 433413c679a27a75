using System;
using UnityEngine;

/// <summary>
/// Small helpers for laying out scene objects as the scene files would.
/// </summary>
public static class Build
{
    /// <summary>A new object under parent (or at the root) with the given components.</summary>
    public static GameObject Object(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    /// <summary>A UI object: it has a RectTransform.</summary>
    public static GameObject Ui(string name, Transform parent, params Type[] components)
    {
        var types = new Type[components.Length + 1];
        types[0] = typeof(RectTransform);
        components.CopyTo(types, 1);
        return Object(name, parent, types);
    }

    /// <summary>A new object with one component, returned.</summary>
    public static T With<T>(string name, Transform parent = null) where T : Component
    {
        return Object(name, parent).AddComponent<T>();
    }
}
