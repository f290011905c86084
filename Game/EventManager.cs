/*
 * A static publish-subscribe hub. Listeners register per EventKind, and FireEvent calls those of
 * the event's kind in the order they were added, passing the event itself. The grocery events also
 * carry their GroceryData as userInfo, so a listener can read it either way.
 */
using System;
using System.Collections.Generic;

public enum EventKind
{
	EventGroceryAdded,
	EventGroceryBroken,
	EventGamePaused,
	EventBagCheckStarted,
	EventBagCheckFinished,
	EventBagFinished,
}

public class EventBase
{
	public EventKind kind;
	public object userInfo;

	public EventBase(EventKind kind, object userInfo)
	{
		this.kind = kind;
		this.userInfo = userInfo;
	}
}

public class EventGroceryAdded : EventBase
{
	public GroceryData groceryData;

	public EventGroceryAdded(GroceryData groceryData) : base(EventKind.EventGroceryAdded, groceryData)
	{
		this.groceryData = groceryData;
	}
}

public class EventGroceryBroken : EventBase
{
	public GroceryData groceryData;

	public EventGroceryBroken(GroceryData groceryData) : base(EventKind.EventGroceryBroken, groceryData)
	{
		this.groceryData = groceryData;
	}
}

/// <summary>
/// Hands each fired event to the listeners of its kind.
/// </summary>
public static class EventManager
{
	static readonly Dictionary<EventKind, List<Action<EventBase>>> listeners = new Dictionary<EventKind, List<Action<EventBase>>>();

	public static void AddListener(Action<EventBase> handler, EventKind kind)
	{
		if (!listeners.ContainsKey(kind))
			listeners.Add(kind, new List<Action<EventBase>>());
		// The same handler added twice is called twice per event, and RemoveListener drops only
		// one copy.
		listeners[kind].Add(handler);
	}

	public static void RemoveListener(Action<EventBase> handler, EventKind kind)
	{
		// Removing from a kind with no list, or removing a handler never added, does nothing.
		if (listeners.ContainsKey(kind))
			listeners[kind].Remove(handler);
	}

	public static void FireEvent(EventBase evt)
	{
		// A copy, so a listener may add or remove listeners.
		if (listeners.ContainsKey(evt.kind))
			foreach (Action<EventBase> handler in listeners[evt.kind].ToArray())
				handler(evt);
	}
}
