// Stand-in for the Messenger event table plug-in (plug-in not available here).
using System;
using System.Collections.Generic;

public delegate void Callback<T>(T arg1);

// Listeners by event name; a broadcast calls each listener of that name.
public static class Messenger
{
    static readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    public static void AddListener<T>(string eventType, Callback<T> handler)
    {
        Delegate existing;
        eventTable.TryGetValue(eventType, out existing);
        eventTable[eventType] = Delegate.Combine(existing, handler);
    }

    // Nothing happens when no one listens.
    public static void Broadcast<T>(string eventType, T arg1)
    {
        Delegate d;
        if (!eventTable.TryGetValue(eventType, out d)) return;
        Callback<T> callback = d as Callback<T>;
        if (callback != null) callback(arg1);
    }

    public static void Cleanup()
    {
        eventTable.Clear();
    }
}
