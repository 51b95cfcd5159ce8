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

    // A child with a tk2dTextMesh showing text.
    public static tk2dTextMesh Text(GameObject parent, string name, string text, Vector3 localPosition)
    {
        tk2dTextMesh mesh = Child(parent, name, localPosition, typeof(tk2dTextMesh)).GetComponent<tk2dTextMesh>();
        mesh.text = text;
        return mesh;
    }

    // A child with a tk2dSlicedSprite of the given size.
    public static tk2dSlicedSprite Sliced(GameObject parent, string name, float width, float height, Vector3 localPosition)
    {
        tk2dSlicedSprite sprite = Child(parent, name, localPosition, typeof(MeshRenderer), typeof(tk2dSlicedSprite)).GetComponent<tk2dSlicedSprite>();
        sprite.dimensions = new Vector2(width, height);
        return sprite;
    }

    // A button: collider, tk2dUIItem sending `method` to target on click, background "BG" and caption "Text".
    public static GameObject Button(GameObject parent, string name, string caption, GameObject target, string method, Vector3 localPosition)
    {
        GameObject button = Child(parent, name, localPosition, typeof(BoxCollider), typeof(tk2dUIItem));
        button.GetComponent<BoxCollider>().size = new Vector3(200, 60, 1);
        tk2dUIItem item = button.GetComponent<tk2dUIItem>();
        item.sendMessageTarget = target;
        item.SendMessageOnClickMethodName = method;
        Sliced(button, "BG", 200, 60, Vector3.zero);
        Text(button, "Text", caption, new Vector3(0, 0, -1));
        return button;
    }

    // A slider's scroll message to target.
    public static void Scrollbar(tk2dUIScrollbar bar, GameObject target, string method)
    {
        bar.sendMessageTarget = target;
        bar.SendMessageOnScrollMethodName = method;
    }

    // Blank art: a sound of some length, a plain material, an empty sprite.
    public static AudioClip Clip(string name, float seconds)
    {
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    public static Material Mat(Color color)
    {
        Material material = new Material(Shader.Find("Diffuse"));
        material.color = color;
        return material;
    }

    public static Sprite BlankSprite(string name)
    {
        Sprite sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 100f);
        sprite.name = name;
        return sprite;
    }
}
