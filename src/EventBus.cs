/*
 * Routes event objects to handlers by the exact type they are broadcast as. Subscribe appends to a
 * per-type list in a static dictionary that outlives scene loads, and BroadcastEvent calls the
 * handlers in the order they subscribed.
 */
using System;
using System.Collections.Generic;

public static class EventBus
{
    private static readonly Dictionary<Type, List<Delegate>> handlers = new Dictionary<Type, List<Delegate>>();

    public static void Subscribe<T>(Action<T> handler)
    {
        if (!handlers.TryGetValue(typeof(T), out List<Delegate> list))
        {
            list = new List<Delegate>();
            handlers[typeof(T)] = list;
        }

        // Duplicates are not checked, so a handler subscribed twice is called twice.
        list.Add(handler);
    }

    public static void BroadcastEvent<T>(T e)
    {
        if (!handlers.TryGetValue(typeof(T), out List<Delegate> list))
        {
            return;
        }

        // Handlers of destroyed objects are dropped, so a new scene starts clean.
        list.RemoveAll(handler => handler.Target is UnityEngine.Object target && target == null);

        // Iterates over a copy, so a handler may subscribe while an event is being delivered
        // without breaking the loop.
        foreach (Action<T> handler in list.ToArray())
        {
            handler(e);
        }
    }
}
