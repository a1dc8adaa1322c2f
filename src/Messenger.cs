using System;
using System.Collections.Generic;

/// <summary>
/// Events by name: pages listen for purchase unlocks ("event_unlock_level") and the story's skip.
/// </summary>
public static class Messenger
{
    static readonly Dictionary<string, List<Action>> listeners = new Dictionary<string, List<Action>>();

    public static void AddListener(string eventName, Action listener)
    {
        if (!listeners.TryGetValue(eventName, out var list))
        {
            listeners[eventName] = list = new List<Action>();
        }
        list.Add(listener);
    }

    public static void RemoveListener(string eventName, Action listener)
    {
        if (listeners.TryGetValue(eventName, out var list))
        {
            list.Remove(listener);
        }
    }

    public static void DispatchEvent(string eventName)
    {
        if (listeners.TryGetValue(eventName, out var list))
        {
            // A copy, so a listener may remove itself while the event runs.
            foreach (var listener in list.ToArray())
            {
                listener();
            }
        }
    }
}
