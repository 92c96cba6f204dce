using System;
using System.Collections.Generic;
using UnityEngine;

namespace SyleMex
{
	// Handle of a listener registered with DataStore.AddListenerUpdated.
	public class UpdateAction
	{
		public readonly Action action;
		public readonly string[] keys;

		public UpdateAction(Action action, string[] keys)
		{
			this.action = action;
			this.keys = keys;
		}

		// No keys means every key.
		public bool Watches(string key)
		{
			return keys == null || keys.Length == 0 || Array.IndexOf(keys, key) >= 0;
		}
	}

	// Persistent local settings, kept in PlayerPrefs. Missing keys read as 0 or "". Setting a key
	// saves at once and notifies the listeners of that key.
	public class DataStore
	{
		private static DataStore instance;
		private static readonly List<UpdateAction> listeners = new List<UpdateAction>();

		public static DataStore Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new DataStore();
				}
				return instance;
			}
		}

		public static UpdateAction AddListenerUpdated(Action action, params string[] keys)
		{
			UpdateAction listener = new UpdateAction(action, keys);
			listeners.Add(listener);
			return listener;
		}

		public static void RemoveListenerUpdated(UpdateAction listener)
		{
			listeners.Remove(listener);
		}

		public string GetString(string key)
		{
			return PlayerPrefs.GetString(key, string.Empty);
		}

		public int GetInt(string key)
		{
			return PlayerPrefs.GetInt(key, 0);
		}

		public float GetFloat(string key)
		{
			return PlayerPrefs.GetFloat(key, 0f);
		}

		public void SetString(string key, string value)
		{
			PlayerPrefs.SetString(key, value);
			Updated(key);
		}

		public void SetInt(string key, int value)
		{
			PlayerPrefs.SetInt(key, value);
			Updated(key);
		}

		public void SetFloat(string key, float value)
		{
			PlayerPrefs.SetFloat(key, value);
			Updated(key);
		}

		private static void Updated(string key)
		{
			PlayerPrefs.Save();
			foreach (UpdateAction listener in listeners.ToArray())
			{
				// Listeners whose component was destroyed without removing themselves are dropped.
				UnityEngine.Object owner = listener.action.Target as UnityEngine.Object;
				if (listener.action.Target is UnityEngine.Object && owner == null)
				{
					listeners.Remove(listener);
				}
				else if (listeners.Contains(listener) && listener.Watches(key))
				{
					listener.action();
				}
			}
		}
	}
}
