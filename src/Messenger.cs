/*
 * Keeps one combined delegate per event name in a static map. AddListener and RemoveListener go
 * through Add and Remove, which require all handlers of a name to share one delegate type.
 * DispatchEvent calls the stored delegate only when its type matches the form used, and logs
 * otherwise. A name whose last handler is removed leaves the map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QUAROBEX
{
	/// <summary>
	/// Event bus keyed by name. A name carries either no argument or one argument of type T.
	/// </summary>
	public static class Messenger
	{
		static readonly Dictionary<string, Delegate> m_events = new Dictionary<string, Delegate>();

		public static void AddListener(string eventName, Action handler)
		{
			Add(eventName, handler);
		}

		public static void AddListener<T>(string eventName, Action<T> handler)
		{
			Add(eventName, handler);
		}

		public static void RemoveListener(string eventName, Action handler)
		{
			Remove(eventName, handler);
		}

		public static void RemoveListener<T>(string eventName, Action<T> handler)
		{
			Remove(eventName, handler);
		}

		public static void DispatchEvent(string eventName)
		{
			Delegate d;
			if (!m_events.TryGetValue(eventName, out d))
				return;
			Action action = d as Action;
			if (action != null)
				action();
			else
				Debug.Log("Messenger: " + eventName + " expects an argument");
		}

		public static void DispatchEvent<T>(string eventName, T arg)
		{
			Delegate d;
			if (!m_events.TryGetValue(eventName, out d))
				return;
			Action<T> action = d as Action<T>;
			if (action != null)
				action(arg);
			else
				Debug.Log("Messenger: " + eventName + " does not take " + typeof(T).Name);
		}

		static void Add(string eventName, Delegate handler)
		{
			Delegate d;
			m_events.TryGetValue(eventName, out d);
			// Delegate.Combine would throw on mixed Action and Action<T>, so a clearer message is
			// thrown first.
			if (d != null && d.GetType() != handler.GetType())
				throw new ArgumentException("Messenger: " + eventName + " listeners take " + d.GetType().Name);
			m_events[eventName] = Delegate.Combine(d, handler);
		}

		static void Remove(string eventName, Delegate handler)
		{
			Delegate d;
			// An unknown name or a handler of another type is ignored.
			if (!m_events.TryGetValue(eventName, out d) || d.GetType() != handler.GetType())
				return;
			d = Delegate.Remove(d, handler);
			// Delegate.Remove gives null once the last handler is gone, so the entry is dropped.
			if (d == null)
				m_events.Remove(eventName);
			else
				m_events[eventName] = d;
		}
	}
}
