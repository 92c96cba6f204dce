using System;
using System.Collections.Generic;
using UnityEngine;

// Event bus of the loaded level: one handler list per event type, raised with call. A handler
// subscribed with a GameObject gets only calls made without an object or with that object, and
// ends with the object. The lists die with the bus on scene load; the static Unsubscribe works
// with no bus (it then has nothing to remove).
public class LevelOperations : Singleton<LevelOperations, DestroyOnLoad>
{
	private class Subscription
	{
		public Delegate handler;
		public GameObject scope;
		public bool scoped;
	}

	private readonly Dictionary<Type, List<Subscription>> subscriptions = new Dictionary<Type, List<Subscription>>();

	public void subscribe<T>(Action<T> handler) where T : IBelderaEvent
	{
		Add(typeof(T), handler, null, false);
	}

	public void subscribe<T>(Action handler) where T : IBelderaEvent
	{
		Add(typeof(T), handler, null, false);
	}

	public void subscribe<T>(Action<T> handler, GameObject scope) where T : IBelderaEvent
	{
		Add(typeof(T), handler, scope, true);
	}

	public void subscribe<T>(Action handler, GameObject scope) where T : IBelderaEvent
	{
		Add(typeof(T), handler, scope, true);
	}

	public void call<T>(T data) where T : IBelderaEvent
	{
		call(data, null);
	}

	public void call<T>(T data, GameObject source) where T : IBelderaEvent
	{
		List<Subscription> list;
		if (!subscriptions.TryGetValue(typeof(T), out list))
		{
			return;
		}
		// A copy, because handlers may subscribe or unsubscribe while the event runs.
		foreach (Subscription s in list.ToArray())
		{
			if (s.scoped && s.scope == null)
			{
				list.Remove(s);
				continue;
			}
			if (!list.Contains(s) || (s.scoped && source != null && s.scope != source))
			{
				continue;
			}
			Action<T> withData = s.handler as Action<T>;
			if (withData != null)
			{
				withData(data);
			}
			else
			{
				((Action)s.handler)();
			}
		}
	}

	public static void Unsubscribe<T>(Action<T> handler) where T : IBelderaEvent
	{
		Remove(typeof(T), handler);
	}

	public static void Unsubscribe(Type type, Action handler)
	{
		Remove(type, handler);
	}

	private void Add(Type type, Delegate handler, GameObject scope, bool scoped)
	{
		List<Subscription> list;
		if (!subscriptions.TryGetValue(type, out list))
		{
			list = new List<Subscription>();
			subscriptions.Add(type, list);
		}
		list.Add(new Subscription { handler = handler, scope = scope, scoped = scoped });
	}

	private static void Remove(Type type, Delegate handler)
	{
		List<Subscription> list;
		if (Exists && Instance.subscriptions.TryGetValue(type, out list))
		{
			list.RemoveAll(s => s.handler.Equals(handler));
		}
	}
}
