// Stand-in for the Otter engine, written from the game's calls alone. It sits in the global
// namespace, where Platforming/Ship.cs finds it without "using Otter".
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Publishes events with data to the handlers subscribed to them; each subscription has an owner,
/// and unsubscribing an owner drops all of its handlers.
/// </summary>
public static class EventRouter
{
    public class Event
    {
        readonly object[] data;

        internal Event(object[] data)
        {
            this.data = data;
        }

        public T GetData<T>(int index)
        {
            return (T)data[index];
        }
    }

    static readonly List<(Enum evt, Action<Event> handler, object owner)> subscriptions = new List<(Enum, Action<Event>, object)>();

    public static void Subscribe(Enum evt, Action<Event> handler, object owner)
    {
        subscriptions.Add((evt, handler, owner));
    }

    public static void Unsubscribe(object owner)
    {
        subscriptions.RemoveAll(s => s.owner == owner);
    }

    public static void Publish(Enum evt, params object[] data)
    {
        var e = new Event(data);
        foreach (var s in subscriptions.Where(s => s.evt.Equals(evt)).ToList())
        {
            s.handler(e);
        }
    }

    internal static void Clear()
    {
        subscriptions.Clear();
    }
}
