/*
 * Keeps a shared string-keyed store of game values and moves it through Json.NET to and from a
 * list of connectors. Set writes a value, marks a pending change and runs that key's listeners.
 * Save folds pending changes into one version step, serialises the dictionary, shortens it with
 * stripLibrary and raises OnDataReadyToSave, which OnEnable wired to each connector. Connectors
 * hand text back to Deserialise, which restores the tokens, writes every entry without marking a
 * change and adopts the incoming version. Autosave ticks, scene changes, focus loss and quit
 * trigger saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdvancedInspector;
using PridaVia;
using CielaSpike;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Beldera.Persist
{
	/// <summary>
	/// Also runs in the editor, so several paths branch on Application.isPlaying: there only
	/// LocalStorage connectors are hooked, and each Set tries an immediate SaveSync.
	/// </summary>
	[ExecuteInEditMode]
	public class PersistData : Singleton<PersistData, DontDestroyOnLoad>
	{
		public delegate void DataToSave(string key, int version);

		public bool disableSaving;
		[SerializeField]
		public Connector[] connectors;

		private readonly object dataLock = new object();
		private readonly object dataDeserialisingLock = new object();

		[Inspect]
		private Dictionary<string, object> data = new Dictionary<string, object>();
		private bool versionChanged;
		[NonSerialized]
		[Inspect]
		private int version;
		/// <summary>
		/// Version of the last text sent to connectors or adopted from a load; unforced saves stop
		/// while it equals version.
		/// </summary>
		[SerializeField]
		private int serialisedVersion;
		public string autosaveInScene = "menu";
		public float autosaveInterval = 30f;
		private bool isInAutosaveScene;
		private float fromLastSave = 0f;

		/// <summary>
		/// Per-key listeners, each given the Source of the change; because these are HashSets, a
		/// listener added twice for one key runs once.
		/// </summary>
		private readonly Dictionary<string, HashSet<Action<Source>>> callbacks =
			new Dictionary<string, HashSet<Action<Source>>>();

		private readonly HashSet<Action<Source>> globalCallbacks = new HashSet<Action<Source>>();

		/// <summary>
		/// Auto writes $type where the runtime type is not object, so arrays round-trip with their
		/// type; bare integers come back as long, which TypeConverter narrows.
		/// </summary>
		private JsonSerializerSettings settings = new JsonSerializerSettings()
		{
			TypeNameHandling = TypeNameHandling.Auto
		};

		private bool applicationIsPlaying;

		private static PersistData firstInstance;
		public event DataToSave OnDataReadyToSave;

		public bool ApplicationIsPlaying
		{
			get { return applicationIsPlaying; }
		}

		/// <summary>
		/// Pairs for whole-text Replace calls: keys become values before connectors get the text,
		/// and values become keys again before parsing, so "$type" travels as "$t".
		/// </summary>
		private readonly Dictionary<string, string> stripLibrary = new Dictionary<string, string>()
		{
			{"Assembly-CSharp", "#a@"},
			{"System.String", "#s@"},
			{"mscorlib", "#m@"},
			{"\"Key\"", "\"K\""},
			{"\"Value\"", "\"V\""},
			{"\"$type\"", "\"$t\""},
			{"\"$values\"", "\"$v\""},
		};

		/// <summary>
		/// Used by Get when the caller's default is null: a missing string[] key stores and returns
		/// this shared empty array rather than null.
		/// </summary>
		private readonly Dictionary<Type, object> commonDefaultValues = new Dictionary<Type, object>()
		{
			{typeof(int[]), new int[] {}},
			{typeof(string[]), new string[] {}},
			{typeof(string), string.Empty},
			{typeof(float[]), new float[] {}},
		};

		public void Awake()
		{
			if (firstInstance == null)
			{
				firstInstance = this;
			}

			if (firstInstance != this && Application.isPlaying)
			{
				DestroyImmediate(gameObject);
			}

			isInAutosaveScene = SceneManager.GetActiveScene().name.Equals(autosaveInScene);
		}

		public void OnEnable()
		{
			applicationIsPlaying = Application.isPlaying;
			// Aligns the saved marker with version, so an unforced Save does nothing until a
			// change is marked.
			serialisedVersion = version;
			for (int i = 0; i < connectors.Length; i++)
			{
				if (Application.isPlaying || connectors[i].Source == Source.LocalStorage)
				{
					OnDataReadyToSave += connectors[i].SaveSerialisedData;
					connectors[i].LoadSerialisedData(Deserialise);
				}
			}
		}


		public void Update()
		{
			if (!isInAutosaveScene)
			{
				return;
			}

			// Unscaled time keeps the timer running at timeScale 0. Each tick past
			// autosaveInterval saves pending changes or, if there are none, pulls from remote
			// connectors.
			fromLastSave += Time.unscaledDeltaTime;
			if (fromLastSave > autosaveInterval)
			{
				if (versionChanged)
				{
					Save();
				}
				else
				{
					TrySyncSources();
				}

				fromLastSave = 0;
			}
		}

		private void TrySyncSources()
		{
			if (connectors == null)
			{
				Debug.LogError("#persist# there is no connector!");
				return;
			}

			for (int i = 0; i < connectors.Length; i++)
			{
				if (connectors[i].Source != Source.LocalStorage)
				{
					connectors[i].LoadSerialisedData(Deserialise);
				}
			}
		}


		public void Start()
		{
			if (Application.isPlaying)
			{
				DontDestroyOnLoad(gameObject);
			}

			// Every change of active scene refreshes the autosave flag and forces a save, even
			// with no pending change.
			SceneManager.activeSceneChanged += (arg0, scene) =>
			{
				isInAutosaveScene = scene.name.Equals(autosaveInScene);
				Save(true);
			};
		}

		public int SerialisedVersion
		{
			get { return serialisedVersion; }
		}

		public void OnApplicationFocus(bool focus)
		{
			if (!focus)
			{
				Save(true);
			}
			else
			{
				TrySyncSources();
			}
		}

		public void OnApplicationPause(bool focus)
		{
			if (!focus)
			{
				Save(true);
			}
			else
			{
				TrySyncSources();
			}
		}

		public void OnApplicationQuit()
		{
			Save(true);
		}

		public void Subscribe(Action<Source> callback, params string[] key)
		{
			if (key == null || key.Length == 0)
			{
				globalCallbacks.Add(callback);
			}
			else
			{
				for (int i = 0; i < key.Length; i++)
				{
					if (!callbacks.ContainsKey(key[i]))
					{
						callbacks.Add(key[i], new HashSet<Action<Source>>());
					}

					CLogger.LogFormat("#persist callback# Registering {0} for {1}", callback.Method.Name, key[i]);
					callbacks[key[i]].Add(callback);
				}
			}
		}

		public static void Unsubscribe(string key, Action<Source> callback)
		{
			CLogger.LogFormat("#persist callback# start unsubscribing {0} ", callback.GetDelegateName());
			if (applicationIsQuitting)
			{
				return;
			}
			if (string.IsNullOrEmpty(key))
			{
				CLogger.Log("#persist callback# removing from all keys ");
				foreach (KeyValuePair<string, HashSet<Action<Source>>> pair in PersistData.Instance.callbacks)
				{
					pair.Value.Remove(callback);
				}
			}
			else if (PersistData.Instance.callbacks.ContainsKey(key))
			{
				CLogger.LogFormat("#persist callback# removing from key {0} ", key);
				PersistData.Instance.callbacks[key].Remove(callback);
			}
		}


		public void Deserialise(string serialised, Source source, int version)
		{
			CLogger.LogFormat("#persist# async deserialisation start source {0}, version: {1}", source, version);
			// Remote text in play mode is parsed on a background thread and its listeners run
			// afterwards. Otherwise the text is applied on the calling thread and no listeners
			// run.
			if (Application.isPlaying && source != Source.LocalStorage)
			{
				this.StartCoroutineAsync(DeserialiseAsync(serialised, source, version));
			}
			else
			{
				DeserialiseSync(serialised, source, version);
			}
		}

		private System.Collections.IEnumerator DeserialiseAsync(string serialised, Source source, int version)
		{
			DeserialiseSync(serialised, source, version, false);

			yield return Ninja.JumpToUnity;

			// Initialisation loads drop the touched keys, so their listeners are not called.
			if (source == Source.Initialisation)
			{
				waitingCallbacsKeys.Clear();
			}
			else
			{
				InvokeWaitingCallbacks(source);
			}



			// The forced save pushes the server state to every connector; its version equals what
			// the server sent, so PlayFabConnector treats it as already synced.
			if (source == Source.Server)
			{
				Save(true);
			}
		}

		private void DeserialiseSync(string serialised, Source source, int version, bool inMainThread = true)
		{
			CLogger.LogFormat("#persist# deserialisation start");
			foreach (KeyValuePair<string, string> pair in stripLibrary)
			{
				serialised = serialised.Replace(pair.Value, pair.Key);
			}

			try
			{
				// Unparseable text throws before any entry is written and ends in the catch, with
				// data and version left as they were.
				var deserialised = JsonConvert.DeserializeObject<Dictionary<string, object>>(serialised, settings);
				var dictionary = deserialised.ToDictionary(keyItem => keyItem.Key, valueItem => valueItem.Value);
				lock (dataDeserialisingLock)
				{
					waitingCallbacsKeys.Clear();
					foreach (KeyValuePair<string, object> pair in dictionary)
					{
						// Entries go in without listeners or a marked change, so a load never
						// bumps the version; keys absent from the text keep their current values.
						Set(pair.Key, TypeConverter(pair.Value), false, source, false);
						waitingCallbacsKeys.Add(pair.Key);
					}

					print("#persist# source" + source);
				}

				// The loaded version becomes both current and saved, so the next unforced Save
				// does nothing.
				this.version = version;
				serialisedVersion = version;
				versionChanged = false;
			}
			catch (Exception e)
			{
				CLogger.LogFormat("#persist# not serialised: {0}\n{1}", e.Message, e.StackTrace);
				if (source == Source.LocalStorage)
				{
					CLogger.LogFormat("#persist# Fail to load local storage, set version to 0");
					serialisedVersion = version;
				}
			}

			CLogger.LogFormat("#persist# deserialisation end");
		}

		[Inspect]
		public void TestAdd()
		{
			Set("int", 25);
			Set("float", 25.385);
			Set("stringarray", new[] {"asd", "asdw", "wtf"});
		}

		[Inspect]
		public void Clear()
		{
			lock (data)
			{
				data.Clear();
			}
		}

		[Inspect]
		public void Load()
		{
			for (int i = 0; i < connectors.Length; i++)
			{
				connectors[i].LoadSerialisedData(Deserialise);
				CLogger.LogFormat("#persist# lodading data using {0}", connectors[i].GetType().Name);
			}
		}

		public void Save(bool force = false)
		{
			if (disableSaving)
			{
				return;
			}

			this.StartCoroutineAsync(SaveAsync(force));
		}

		private System.Collections.IEnumerator SaveAsync(bool force)
		{
			// Pending changes count once: version 7 becomes 8, which differs from
			// serialisedVersion 7, so the data is serialised. Outside play mode version never
			// moves.
			if (versionChanged && applicationIsPlaying)
			{
				version++;
			}

			versionChanged = false;
			if (serialisedVersion == version && !force)
			{
				yield break;
			}

			string serialised;
			lock (data) serialised = JsonConvert.SerializeObject(data, settings);
			foreach (KeyValuePair<string, string> pair in stripLibrary)
			{
				serialised = serialised.Replace(pair.Key, pair.Value);
			}

			CLogger.LogFormat("#persist# serialised data size: {0}", serialised.Length * 2);
			CLogger.LogFormat("#persist# serialised data: {0}", serialised);

			yield return Ninja.JumpToUnity;
			serialisedVersion = version;
			if (OnDataReadyToSave != null)
			{
				OnDataReadyToSave(serialised, version);
			}
		}

		[Inspect]
		private void SaveSync()
		{
			SaveSync(true);
		}

		private void SaveSync(bool force)
		{
			// Same steps as SaveAsync, on the calling thread. In the editor version never moves,
			// so an unforced call writes only if the two versions already differ.
			if (versionChanged && applicationIsPlaying)
			{
				version++;
			}

			versionChanged = false;
			if (serialisedVersion == version && !force)
			{
				return;
			}

			string serialised;
			lock (data) serialised = JsonConvert.SerializeObject(data, settings);
			foreach (KeyValuePair<string, string> pair in stripLibrary)
			{
				serialised = serialised.Replace(pair.Key, pair.Value);
			}

			CLogger.LogFormat("#persist# serialised data size: {0}", serialised.Length * 2);
			CLogger.LogFormat("#persist# serialised data: {0}", serialised);

			serialisedVersion = version;
			if (OnDataReadyToSave != null)
			{
				OnDataReadyToSave(serialised, version);
			}
		}

		public T Get<T>(string key)
		{
			return Get<T>(key, default(T));
		}

		public T Get<T>(string key, T defaultValue)
		{
			lock (data)
			{
				// Stored values are not converted: a failed cast logs and returns default(T), not
				// defaultValue.
				if (data.ContainsKey(key))
				{
					try
					{
						return (T) data[key];
					}
					catch (Exception e)
					{
						CLogger.LogWarningFormat("Can't cast {0} to {1}.\n Error: {2}", data[key].GetType().FullName,
							typeof(T).FullName, e.Message);
						return default(T);
					}
				}

				// A missing key is stored with its default, without marking a change or running
				// listeners: Get<string>("name") on an empty store saves and returns string.Empty.
				object dval = (object) defaultValue == null && commonDefaultValues.ContainsKey(typeof(T))
					? commonDefaultValues[typeof(T)]
					: (object) defaultValue;
				data.Add(key, dval);
				return (T) dval;
			}
		}

		public void Set(string key, int value)
		{
			// Rewriting the same int returns early, with nothing marked and no listener run; the
			// cast needs any stored value to be a boxed int.
			if (data.ContainsKey(key) && (int) data[key] == value)
			{
				return;
			}

			Set<int>(key, value);
		}

		public void Set<T>(string key, T value, bool invokeCallbacks = true, Source source = Source.UserChange,
			bool updateVersion = true)
		{
			lock (data)
			{
				if (data.ContainsKey(key))
				{
					data[key] = value;
				}
				else
				{
					data.Add(key, value);
				}
			}

			// Changes count only after the first real second and while Time.deltaTime is above 0,
			// so writes at startup or at timeScale 0 do not bump the version.
			if (updateVersion && Time.realtimeSinceStartup > 1f && Time.deltaTime > 0)
			{
				CLogger.LogFormat("#persist# increasing version by {0} in time {1}", key, Time.realtimeSinceStartup);
				versionChanged = true;
			}

			if (applicationIsPlaying)
			{
				if (invokeCallbacks && callbacks.ContainsKey(key))
				{
					foreach (Action<Source> func in callbacks[key])
					{
						CLogger.LogFormat("#persist callback# Calling {0} by {1}", func.Method.Name, key);
						// A throwing listener is printed and rethrown, which skips the key's
						// remaining listeners and passes the exception to the caller of Set.
						try
						{
							func(source);
						}
						catch (Exception e)
						{
							Console.WriteLine(e);
							throw;
						}
					}
				}
			}
			else
			{
				SaveSync(false);
			}
		}

		public void Increment(string key, int value)
		{
			lock (dataLock)
			{
				if (data.ContainsKey(key))
				{
					object eval = data[key];
					int ival;
					// Parsing the text form accepts a boxed int, a JSON long or a numeric string:
					// a stored 5 plus 3 calls Set(key, 8).
					if (int.TryParse(eval.ToString(), out ival))
					{
						Set(key, ival + value);
					}
					else
					{
						CLogger.LogWarningFormat("#persist# Can't increment {0}, because it's not integer", key);
					}
				}
				else
				{
					Set(key, value);
				}
			}
		}

		private readonly HashSet<string> waitingCallbacsKeys = new HashSet<string>();

		private void InvokeWaitingCallbacks(Source source)
		{
			foreach (string key in waitingCallbacsKeys)
			{
				if (callbacks.ContainsKey(key))
				{
					foreach (Action<Source> func in callbacks[key])
					{
						try
						{
							CLogger.LogFormat("#persist callback# Calling {0} by {1}", func.Method.Name, key);
							func(source);
						}
						catch (Exception e)
						{
							Debug.LogException(e);
						}
					}
				}
			}

			waitingCallbacsKeys.Clear();
		}

		public static object TypeConverter(object data)
		{
			// Json.NET reads whole numbers into object as long. Values up to int.MaxValue become
			// int so (int) casts work: 25L becomes 25, while 3000000000L stays long.
			if (data is long)
			{
				return ((long) data <= int.MaxValue) ? (int) (long) data : data;
			}

			var arrayOfLong = data as long[];
			if (arrayOfLong != null)
			{
				int[] array = new int[arrayOfLong.Length];
				for (int i = 0; i < arrayOfLong.Length; i++)
				{
					// One element above int.MaxValue keeps the whole array as long[]: {1,
					// 5000000000} is returned unchanged.
					if (arrayOfLong[i] > int.MaxValue)
					{
						return arrayOfLong;
					}

					array[i] = (int) arrayOfLong[i];
				}

				return array;
			}


			return data;
		}
	}
}
