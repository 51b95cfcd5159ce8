// The start's helpers: they create objects, children and Inspector values as Unity's scenes and prefabs did.
using System;
using System.Reflection;
using UnityEngine;

static class Scene
{
    // A live object of the level being built, with its components (Awake runs once the level is built).
    public static GameObject Go(string name, Transform parent = null, params Type[] components)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent;
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    // A child at a local position.
    public static GameObject Child(GameObject parent, string name, Vector3 localPosition, params Type[] components)
    {
        GameObject go = Go(name, parent.transform, components);
        go.transform.localPosition = localPosition;
        return go;
    }

    // A prefab: an asset that Instantiate copies; never updated itself.
    public static GameObject Prefab(string name, params Type[] components)
    {
        GameObject go = EngineHost.NewPrefab(name);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    // Sets an Inspector field (public or private) by name.
    public static void Set(object target, string field, object value)
    {
        FieldInfo f = null;
        for (Type t = target.GetType(); f == null && t != null; t = t.BaseType)
            f = t.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
        if (f == null) throw new MissingFieldException(target.GetType().Name, field);
        f.SetValue(target, value);
    }
}
