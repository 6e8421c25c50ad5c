/*
 * Keeps values in PlayerPrefs, each wrapped by Store with an expiry in milliseconds since 1970,
 * and copies each write to the cloud key-value store when cloud is on. Read unwraps an entry and
 * deletes it through RemoveOne once it has expired. A JSON list under KEYS_KEY records every
 * stored key so getAllKeys can enumerate them, and Store and RemoveOne keep that list in step. The
 * typed CacheValue and Get methods, and the list and dictionary helpers, go through Store and
 * Read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PeldeLix.Libs.JSON;
using VoxelBusters.NativePlugins;

namespace PeldeLix.Module.Cache
{
	/// <summary>
	/// Persistent key/value store over PlayerPrefs. Each entry is kept as JSON with its value and
	/// the time it expires at (-1 keeps it for ever); an expired entry reads as missing and is
	/// removed. With cloud services on, every write also goes to the cloud key-value store, and
	/// reads that allow it prefer the cloud copy.
	/// </summary>
	public static class DataCache
	{
		private static readonly string KEYS_KEY = "DataCacheKeys";
		/// <summary>
		/// Loaded lazily by Keys(); null means the list has not yet been read from PlayerPrefs.
		/// </summary>
		private static List<string> keys;
		private static bool cloud;

		public static bool IsInitiliazed { get; private set; }

		/// <summary>
		/// Turning it on starts the cloud store, which raises its initialised event.
		/// </summary>
		public static bool useCloudServices
		{
			set
			{
				cloud = value;
				if (value)
					NPBinding.CloudServices.Initialise();
			}
		}

		/// <summary>
		/// Loads the list of keys; useCloud says whether the cloud copy is used.
		/// </summary>
		public static void Initialize(bool useCloud)
		{
			cloud = useCloud;
			Keys();
			IsInitiliazed = true;
		}

		private static List<string> Keys()
		{
			if (keys == null)
			{
				// A missing or unreadable key list starts out empty, so a fresh install has no
				// keys.
				JSONArray array = JSONNode.Parse(PlayerPrefs.GetString(KEYS_KEY, "[]")) as JSONArray;
				keys = array == null ? new List<string>() : array.Children.Select(n => n.AsString).ToList();
				// The first touch of the key list counts as initialisation, not only a call to
				// Initialize.
				IsInitiliazed = true;
			}
			return keys;
		}

		private static void SaveKeys()
		{
			JSONArray array = new JSONArray();
			foreach (string k in keys)
				array.Add(k);
			PlayerPrefs.SetString(KEYS_KEY, array.ToString());
		}

		public static List<string> getAllKeys()
		{
			return Keys().ToList();
		}

		/// <summary>
		/// Seconds since 1970, UTC.
		/// </summary>
		public static double GetTimeStamp()
		{
			return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		}

		private static double ToMilliseconds(long duration, TIME_UNIT unit)
		{
			switch (unit)
			{
				case TIME_UNIT.Seconds: return duration * 1000.0;
				case TIME_UNIT.Minutes: return duration * 60000.0;
				case TIME_UNIT.Hours: return duration * 3600000.0;
				case TIME_UNIT.Days: return duration * 86400000.0;
				default: return duration;
			}
		}

		private static void Store(string key, JSONNode value, long duration, TIME_UNIT unit)
		{
			JSONObject entry = new JSONObject();
			entry["value"] = value;
			// Example: a duration of 2 with Minutes gives now in ms plus 120000. A negative
			// duration stores -1, and 0 expires at once.
			entry["expires"] = duration < 0 ? -1 : GetTimeStamp() * 1000 + ToMilliseconds(duration, unit);
			string text = entry.ToString();
			PlayerPrefs.SetString(key, text);
			if (cloud)
				NPBinding.CloudServices.SetString(key, text);
			// Keys() loads the list first, so keys is not null when a key is added; the list is
			// saved only when the key is new.
			if (!Keys().Contains(key))
			{
				keys.Add(key);
				SaveKeys();
			}
		}

		/// <summary>
		/// The entry's value, or null when it is missing or has expired.
		/// </summary>
		private static JSONNode Read(string key, bool allowCloud = true)
		{
			string text = null;
			if (cloud && allowCloud)
				text = NPBinding.CloudServices.GetString(key);
			// PlayerPrefs is the fallback when the cloud returns nothing or cloud reads are off.
			if (text == null && PlayerPrefs.HasKey(key))
				text = PlayerPrefs.GetString(key);
			JSONObject entry = JSONNode.Parse(text) as JSONObject;
			if (entry == null)
				return null;
			// An entry without an expires value is kept for ever.
			double expires = entry["expires"] == null ? -1 : entry["expires"].AsDouble;
			if (expires >= 0 && GetTimeStamp() * 1000 > expires)
			{
				// Reading an expired entry deletes it locally, from the cloud and from the key
				// list.
				RemoveOne(key);
				return null;
			}
			return entry["value"];
		}

		/// <summary>
		/// The default duration of -1 keeps the value until it is removed; durations are counted in
		/// unit, milliseconds by default.
		/// </summary>
		public static void CacheValue(bool value, string key, long duration = -1, TIME_UNIT unit = TIME_UNIT.Milliseconds)
		{
			Store(key, new JSONBool(value), duration, unit);
		}

		public static void CacheValue(int value, string key, long duration = -1, TIME_UNIT unit = TIME_UNIT.Milliseconds)
		{
			Store(key, new JSONNumber(value), duration, unit);
		}

		public static void CacheValue(string value, string key, long duration = -1, TIME_UNIT unit = TIME_UNIT.Milliseconds)
		{
			Store(key, value, duration, unit);
		}

		public static bool GetBool(string key, bool defaultValue)
		{
			JSONNode node = Read(key);
			// A stored value that isn't a bool goes through its AsBool, e.g. a number 0 gives
			// false.
			return node == null ? defaultValue : node.AsBool;
		}

		public static int GetInt(string key, int defaultValue, bool useCloud = true)
		{
			JSONNode node = Read(key, useCloud);
			// A stored number is truncated, e.g. 2.9 gives 2; a non-numeric string gives 0 rather
			// than the default.
			return node == null ? defaultValue : node.AsInt;
		}

		public static string GetString(string key, string defaultValue = null, bool useCloud = true)
		{
			JSONNode node = Read(key, useCloud);
			return node == null ? defaultValue : node.AsString;
		}

		public static void CacheJSONObject(JSONObject json, string key)
		{
			Store(key, json, -1, TIME_UNIT.Milliseconds);
		}

		public static JSONObject GetJSONObject(string key)
		{
			JSONNode node = Read(key);
			// A stored value that isn't an object also gives null.
			return node == null ? null : node.AsObject;
		}

		public static void RemoveOne(string key)
		{
			PlayerPrefs.DeleteKey(key);
			if (cloud)
				NPBinding.CloudServices.RemoveKey(key);
			// Remove returns false for an unknown key, so the list is rewritten only when it
			// changed.
			if (Keys().Remove(key))
				SaveKeys();
		}

		public static void CacheList(List<JSONBasedClass> list, string key, long duration, TIME_UNIT unit)
		{
			JSONArray array = new JSONArray();
			foreach (JSONBasedClass item in list)
				array.Add(item.ToJSON());
			Store(key, array, duration, unit);
		}

		public static List<T> GetList<T>(string key) where T : JSONBasedClass, new()
		{
			JSONNode node = Read(key);
			// Returns null when the entry is missing, expired or not an array; otherwise each
			// element is rebuilt with a new T and its Init.
			if (node == null || node.AsArray == null)
				return null;
			return node.AsArray.Children.Select(n =>
			{
				T item = new T();
				item.Init(n.AsObject);
				return item;
			}).ToList();
		}

		public static void CacheListedDictionary<T>(Dictionary<string, List<T>> dict, string key, long duration, TIME_UNIT unit) where T : JSONBasedClass
		{
			JSONObject json = new JSONObject();
			foreach (KeyValuePair<string, List<T>> kv in dict)
			{
				JSONArray array = new JSONArray();
				foreach (T item in kv.Value)
					array.Add(item.ToJSON());
				// Each dictionary key becomes an object key holding its items' JSON array.
				json[kv.Key] = array;
			}
			Store(key, json, duration, unit);
		}

		public static Dictionary<string, List<T>> GetListedDictionary<T>(string key) where T : JSONBasedClass
		{
			JSONNode node = Read(key);
			if (node == null || node.AsObject == null)
				return null;
			Dictionary<string, List<T>> dict = new Dictionary<string, List<T>>();
			foreach (string k in node.AsObject.Keys)
			{
				dict[k] = node[k].AsArray.Children.Select(n =>
				{
					// T has no new() constraint here, so the parameterless constructor is called
					// through Activator.
					T item = Activator.CreateInstance<T>();
					item.Init(n.AsObject);
					return item;
				}).ToList();
			}
			return dict;
		}

		public static void Synchronize()
		{
			// Does nothing while cloud is off.
			if (cloud)
				NPBinding.CloudServices.Synchronise();
		}

		public static void setOnKeyValueInitializedAction(Action<bool> callback)
		{
			// Adds to the cloud store's static event, so each call registers one more handler.
			CloudServices.KeyValueStoreDidInitialiseEvent += callback;
		}

		public static void setOnKeyValueSynchronizedAction(Action<bool> callback)
		{
			CloudServices.KeyValueStoreDidSynchroniseEvent += callback;
		}

		public static void setOnKeyValueChangedAction(Action<eCloudDataStoreValueChangeReason, string[]> callback)
		{
			CloudServices.KeyValueStoreDidChangeExternallyEvent += callback;
		}
	}
}
