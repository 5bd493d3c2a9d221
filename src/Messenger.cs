using System;
using System.Collections.Generic;

/// <summary>
/// Static event bus keyed by event name, with listeners of 0, 1 or 2 arguments. Removing a
/// listener that is not there and dispatching an event nobody listens to do nothing.
/// </summary>
public static class Messenger
{
    private static Dictionary<string, Delegate> m_eventTable = new Dictionary<string, Delegate>();

    public static void AddListener(string eventType, Action handler)
    {
        OnListenerAdding(eventType, handler);
    }

    public static void AddListener<T>(string eventType, Action<T> handler)
    {
        OnListenerAdding(eventType, handler);
    }

    public static void AddListener<T1, T2>(string eventType, Action<T1, T2> handler)
    {
        OnListenerAdding(eventType, handler);
    }

    public static void RemoveListener(string eventType, Action handler)
    {
        OnListenerRemoving(eventType, handler);
    }

    public static void RemoveListener<T>(string eventType, Action<T> handler)
    {
        OnListenerRemoving(eventType, handler);
    }

    public static void RemoveListener<T1, T2>(string eventType, Action<T1, T2> handler)
    {
        OnListenerRemoving(eventType, handler);
    }

    public static void DispatchEvent(string eventType)
    {
        var callback = GetListeners(eventType) as Action;
        if (callback != null)
        {
            callback();
        }
    }

    public static void DispatchEvent<T>(string eventType, T arg1)
    {
        var callback = GetListeners(eventType) as Action<T>;
        if (callback != null)
        {
            callback(arg1);
        }
    }

    public static void DispatchEvent<T1, T2>(string eventType, T1 arg1, T2 arg2)
    {
        var callback = GetListeners(eventType) as Action<T1, T2>;
        if (callback != null)
        {
            callback(arg1, arg2);
        }
    }

    /// <summary>
    /// Drops every listener, e.g. before a scene change.
    /// </summary>
    public static void Cleanup()
    {
        m_eventTable.Clear();
    }

    private static Delegate GetListeners(string eventType)
    {
        Delegate d;
        m_eventTable.TryGetValue(eventType, out d);
        return d;
    }

    /// <summary>
    /// Delegate.Combine throws when the listeners of one event take different arguments.
    /// </summary>
    private static void OnListenerAdding(string eventType, Delegate handler)
    {
        m_eventTable[eventType] = Delegate.Combine(GetListeners(eventType), handler);
    }

    private static void OnListenerRemoving(string eventType, Delegate handler)
    {
        var d = Delegate.Remove(GetListeners(eventType), handler);
        if (d == null)
        {
            m_eventTable.Remove(eventType);
        }
        else
        {
            m_eventTable[eventType] = d;
        }
    }
}
