// The start: builds the named level (as Unity's scenes did), runs frames of 1/30 s and obeys commands typed one a line.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Program
{
    public const float FrameTime = 1f / 30f;

    static int Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : "Wrapper");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!Execute(line)) break;
        }
        EngineHost.Quit();
        return 0;
    }

    // Registers the level builder, loads the first level and runs its first frame.
    public static void Start(string level)
    {
        EngineHost.LevelBuilder = BuildLevel;
        Application.LoadLevel(level);
        Frame();
    }

    public static bool BuildLevel(string level)
    {
        if (level == "Wrapper" || level == "Patrol") return MenuLevels.Build(level);
        return CombatLevels.Build(level);
    }

    // One frame; an exception that gets out of the game's code is printed and the run goes on.
    public static void Frame()
    {
        try
        {
            EngineHost.Frame(FrameTime);
        }
        catch (Exception e)
        {
            Console.WriteLine("EXCEPTION: " + e);
        }
    }

    public static void Frames(float seconds)
    {
        int n = Mathf.RoundToInt(seconds * 30f);
        for (int i = 0; i < n; i++) Frame();
    }

    // Runs one command line; false on quit.
    public static bool Execute(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return true;
        Console.WriteLine("> " + line);
        int space = line.IndexOf(' ');
        string cmd = space < 0 ? line : line.Substring(0, space);
        string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
        string[] args = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (cmd)
            {
                case "wait": Frames(Float(args[0])); break;
                case "click": Click(arg, 0f); break;
                case "hold":
                    int cut = arg.LastIndexOf(' ');
                    Click(arg.Substring(0, cut).Trim(), Float(arg.Substring(cut + 1)));
                    break;
                case "slide":
                    int last = arg.LastIndexOf(' ');
                    Slide(arg.Substring(0, last).Trim(), Float(arg.Substring(last + 1)));
                    break;
                case "swipe": Swipe(new Vector3(Float(args[0]), Float(args[1]), 0f), new Vector3(Float(args[2]), Float(args[3]), 0f)); break;
                case "key":
                    KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), arg, true);
                    Input.PressKey(key);
                    Frame();
                    Input.ReleaseKey(key);
                    Frame();
                    break;
                case "type": Type(arg); break;
                case "tap": Tap(new Vector3(Float(args[0]), Float(args[1]), 0f)); break;
                case "load":
                    Application.LoadLevel(arg);
                    Frame();
                    break;
                case "show": Show(); break;
                case "quit": return false;
                default: Console.WriteLine("unknown command: " + cmd); break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("EXCEPTION: " + e);
        }
        return true;
    }

    static float Float(string s)
    {
        return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
    }

    // A button by object name, by the caption under it, or a GUI.Button caption; held for `seconds` when above 0.
    static void Click(string name, float seconds)
    {
        tk2dUIItem item = FindButton(name);
        if (item != null)
        {
            // The finger is on the screen at the button's place too, where the game's own hit tests look; a button
            // with no camera above it is only pressed.
            Camera camera = item.GetComponentInParent<Camera>();
            Vector3 at = camera != null ? camera.WorldToScreenPoint(item.transform.position) : Vector3.zero;
            if (camera != null) Touch(at, TouchPhase.Began);
            item.SimulateDown();
            Frame();
            if (seconds > 0f)
            {
                if (camera != null) Touch(at, TouchPhase.Stationary);
                Frames(seconds);
            }
            if (camera != null) Touch(at, TouchPhase.Ended);
            item.SimulateUpClick();
            Frame();
            if (camera != null) Touch(at, TouchPhase.Canceled);
            return;
        }
        if (GUI.Shown.Contains(name))
        {
            GUI.Click(name);
            Frame();
            return;
        }
        if (name == "Fire1")
        {
            // The input settings' fire button (a key or mouse button under Unity).
            Input.PressButton(name);
            Frames(Mathf.Max(seconds, FrameTime));
            Input.ReleaseButton(name);
            Frame();
            return;
        }
        Console.WriteLine("no such button: " + name);
    }

    // The last created of the live buttons that match (the topmost dialog comes last).
    static tk2dUIItem FindButton(string name)
    {
        tk2dUIItem found = null;
        foreach (tk2dUIItem item in Live<tk2dUIItem>())
        {
            if (item.gameObject.name == name) found = item;
        }
        if (found != null) return found;
        foreach (tk2dTextMesh text in Live<tk2dTextMesh>())
        {
            if (Plain(text.text).Trim() != name) continue;
            for (Transform t = text.transform; t != null; t = t.parent)
            {
                tk2dUIItem item = t.GetComponent<tk2dUIItem>();
                if (item != null && item.enabled)
                {
                    found = item;
                    break;
                }
            }
        }
        return found;
    }

    static IEnumerable<T> Live<T>() where T : Component
    {
        foreach (T c in UnityEngine.Object.FindObjectsOfType(typeof(T)))
        {
            // A closed panel (GUIItem at scale 0) is neither drawn nor hit.
            if (c != null && c.gameObject.activeInHierarchy && c.transform.lossyScale.x != 0f) yield return c;
        }
    }

    // A slider (tk2dUIScrollbar) by object name or caption, dragged to VALUE (0..1).
    static void Slide(string name, float value)
    {
        foreach (tk2dUIScrollbar bar in Live<tk2dUIScrollbar>())
        {
            if (bar.name != name && !bar.GetComponentsInChildren<tk2dTextMesh>().Any(t => Plain(t.text).Trim() == name)) continue;
            bar.Value = value;
            Frame();
            return;
        }
        Console.WriteLine("no such slider: " + name);
    }

    // A finger dragged across the screen over a third of a second; over a scrollable list (its window, VisibleLength
    // below its top, in GUI pixels) it drags the rows along.
    static void Swipe(Vector3 from, Vector3 to)
    {
        foreach (tk2dUIScrollableArea area in Live<tk2dUIScrollableArea>())
        {
            float top = area.transform.position.y;
            if (from.y <= top && from.y > top - VisibleLength && area.ContentLength > VisibleLength)
                area.Value += (to.y - from.y) / (area.ContentLength - VisibleLength);
        }
        Touch(from, TouchPhase.Began);
        Frame();
        for (int i = 1; i <= 10; i++)
        {
            Touch(Vector3.Lerp(from, to, i / 10f), TouchPhase.Moved);
            Frame();
        }
        Touch(to, TouchPhase.Ended);
        Frame();
        Touch(to, TouchPhase.Canceled);
    }

    // Text typed into the newest text entry on screen.
    static void Type(string text)
    {
        tk2dUITextInput input = Live<tk2dUITextInput>().LastOrDefault();
        if (input == null) Console.WriteLine("no text entry");
        else input.Text = text;
    }

    static void Tap(Vector3 position)
    {
        Touch(position, TouchPhase.Began);
        Frame();
        Touch(position, TouchPhase.Ended);
        Frame();
        Touch(position, TouchPhase.Canceled);
    }

    // A finger at a screen point (mouse button 0, and a touch where the game reads touches); Canceled lifts it.
    static void Touch(Vector3 position, TouchPhase phase)
    {
        Input.SetMouse(position, 0, phase == TouchPhase.Began || phase == TouchPhase.Moved || phase == TouchPhase.Stationary);
        if (GameSettings.MouseUI) return;
        Input.SetTouches(phase == TouchPhase.Canceled ? new Touch[0] : new[] { new Touch { position = position, phase = phase } });
    }

    // Visible texts: each active text mesh by object path, then the last OnGUI pass.
    static void Show()
    {
        List<string> lines = new List<string>();
        foreach (tk2dTextMesh text in Live<tk2dTextMesh>())
        {
            string s = Plain(text.text);
            if (string.IsNullOrEmpty(s.Trim()) || Clipped(text.transform)) continue;
            lines.Add(ObjectPath(text.transform) + ": " + s.Replace("\n", " | "));
        }
        // By path; texts at the same path stay in creation order (menu entries).
        foreach (string s in lines.OrderBy(l => l.Substring(0, l.IndexOf(": ")), StringComparer.Ordinal)) Console.WriteLine(s);
        foreach (string s in GUI.Shown) Console.WriteLine("GUI: " + s.Replace("\n", " | "));
    }

    // Rows of a scrollable list outside its window (VisibleLength below the list's top, moved by scrolling) are not drawn.
    const float VisibleLength = 500f;
    static bool Clipped(Transform t)
    {
        for (Transform p = t.parent; p != null; p = p.parent)
        {
            tk2dUIScrollableArea area = p.GetComponent<tk2dUIScrollableArea>();
            if (area == null) continue;
            float scrolled = area.Value * Mathf.Max(0f, area.ContentLength - VisibleLength);
            float below = area.transform.position.y - t.position.y - scrolled;
            return below < -1f || below >= VisibleLength - 1f;
        }
        return false;
    }

    static string ObjectPath(Transform t)
    {
        return t.parent == null ? t.name : ObjectPath(t.parent) + "/" + t.name;
    }

    // Text without tk2d colour codes (^cRGBA).
    static string Plain(string s)
    {
        return s == null ? "" : Regex.Replace(s, @"\^c[0-9A-Fa-f]{4}", "");
    }
}
