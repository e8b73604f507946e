/*
 * Persists values and JSON-serialisable objects in PlayerPrefs with optional expiry. Every write
 * ends as a JSONArray stored inside an envelope of data, date and lifetime, where data is the
 * array's JSON text. Scalars become a one-element array holding {"value": v}, and single objects
 * become one-element lists. Two in-memory maps give fast reads: _lists holds live object lists and
 * _arrays holds raw arrays. Keys not marked keepOnLogout are tracked in a persisted list so
 * RemoveAll can delete them. Initialize must run before any write, because CacheJSONArray uses the
 * maps and the key list without checking them.
 */
using PeldeLix.Libs.JSON;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace PeldeLix.Module.Cache
{
	public static class DataCache
	{
		/// <summary>
		/// PlayerPrefs key under which the list of removable keys is saved.
		/// </summary>
		private static string _keyForKeys = "key_for_keys";

		/// <summary>
		/// Stays null until Initialize runs, and Initialize uses that to run its body only once.
		/// </summary>
		private static JSONArray _keysToRemove;

		/// <summary>
		/// Epoch for GetTimeStamp, so stored dates are UTC milliseconds since 1970.
		/// </summary>
		static readonly DateTime Jan1St1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		
		
		/// <summary>
		/// Checked before _arrays in GetList, so objects cached with CacheList come back as the
		/// same instances.
		/// </summary>
		private static Dictionary<string, List<JSONBasedClass>> _lists;
		private static Dictionary<string, JSONArray> _arrays;
		/// <summary>
		/// Set only when a stored key list was found; on a fresh install it stays false, and
		/// GetList calls Initialize again, which then returns early.
		/// </summary>
		public static bool IsInitiliazed = false;
		
		public static void Initialize()
		{
			if (_keysToRemove != null) return;
			
			_lists = new Dictionary<string, List<JSONBasedClass>>();
			_arrays = new Dictionary<string, JSONArray>();
			
			_keysToRemove = new JSONArray();

			// The key list is stored as a bare array, not in the wrapped form GetJSONArray reads.
			JSONArray keysToRemove = HasDataKey(_keyForKeys) ? JSONNode.Parse(GetData(_keyForKeys)).AsArray : null;

			//We make sure there is a keyToRemove propre list
			if (keysToRemove == null)
			{
				// With no stored key list the empty array created above remains, and it is written
				// out on the next cache write.
				return;
			}

			_keysToRemove = keysToRemove;
			IsInitiliazed = true;
		}

		/// <summary>
		/// Stored as {"value": value}; GetBool and the other typed getters return their default
		/// when the entry is missing, expired or forceReset is set.
		/// </summary>
		public static void CacheValue(bool value, string key, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false)
		{
			JSONObject jsonObject = new JSONObject{{"value", value}};
			CacheJSONObject(jsonObject, key, time, timeUnit, keepOnLogout);
		}
		
		public static bool GetBool(string key, bool defaultValue = false, bool forceReset = false)
		{
			JSONObject jsonWithCast = GetJSONObject(key, forceReset);
			return jsonWithCast == null ? defaultValue : jsonWithCast["value"].AsBool;
		}

		public static void CacheValue(int value, string key, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false)
		{
			JSONObject jsonObject = new JSONObject{{"value", value}};
			CacheJSONObject(jsonObject, key, time, timeUnit, keepOnLogout);
		}
		
		public static int GetInt(string key, int defaultValue = -1, bool forceReset = false)
		{
			JSONObject jsonWithCast = GetJSONObject(key, forceReset);
			return jsonWithCast == null ? defaultValue : jsonWithCast["value"].AsInt;
		}

		public static void CacheValue(string value, string key, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false)
		{
			JSONObject jsonObject = new JSONObject{{"value", value}};
			CacheJSONObject(jsonObject, key, time, timeUnit, keepOnLogout);
		}
		
		public static string GetString(string key, string defaultValue = null, bool forceReset = false)
		{
			JSONObject jsonWithCast = GetJSONObject(key, forceReset);
			return jsonWithCast == null ? defaultValue : jsonWithCast["value"].AsString;
		}

		public static void CacheValue(float value, string key, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false)
		{
			JSONObject jsonObject = new JSONObject{{"value", value}};
			CacheJSONObject(jsonObject, key, time, timeUnit, keepOnLogout);
		}
		
		/// <summary>
		/// The default is NaN so a caller can tell a missing value apart from any stored float with
		/// float.IsNaN.
		/// </summary>
		public static float GetFloat(string key, float defaultValue = Single.NaN, bool forceReset = false)
		{
			JSONObject jsonWithCast = GetJSONObject(key, forceReset);
			return jsonWithCast == null ? defaultValue : jsonWithCast["value"].AsFloat;
		}
		
		public static void CacheDictionary<T>(Dictionary<string, T> dictionary, string key, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false) where  T : JSONBasedClass
		{
			JSONObject jsonObject = new JSONObject();

			foreach (string k in dictionary.Keys)
			{
				jsonObject.Add(k, dictionary[k].ToJSON());
			}
			
			CacheJSONObject(jsonObject, key, time, timeUnit, keepOnLogout);
		}
		
		public static Dictionary<string, T> GetDictionary<T>(string key, bool forceReset = false) where  T : JSONBasedClass
		{
			JSONObject jsonObject = GetJSONObject(key, forceReset);

			if (jsonObject == null)
			{
				return null;
			}
			
			Dictionary<string, T> result = new Dictionary<string, T>();
			
			foreach (string k in jsonObject.Keys)
			{
				// Activator.CreateInstance<T> needs a public parameterless constructor, unlike
				// GetList, which also allows non-public ones.
				T obj = Activator.CreateInstance<T>();
				obj.Init(jsonObject[k].AsObject);
				result.Add(k, obj);
			}
			
			return result;
		}
		
		/// <summary>
		/// Each dictionary key maps to a JSON array of its elements' ToJSON output.
		/// </summary>
		public static void CacheListedDictionary<T>(Dictionary<string, List<T>> dictionary, string key, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false) where  T : JSONBasedClass
		{
			JSONObject jsonObject = new JSONObject();

			foreach (string k in dictionary.Keys)
			{
				JSONArray array = new JSONArray();
				foreach (T elem in dictionary[k])
				{
					array.Add(elem.ToJSON());
				}
				jsonObject.Add(k, array);
			}
			
			CacheJSONObject(jsonObject, key, time, timeUnit, keepOnLogout);
		}
		
		public static Dictionary<string, List<T>> GetListedDictionary<T>(string key, bool forceReset = false) where  T : JSONBasedClass
		{
			JSONObject jsonObject = GetJSONObject(key, forceReset);

			if (jsonObject == null)
			{
				return null;
			}
			
			Dictionary<string, List<T>> result = new Dictionary<string, List<T>>();

			foreach (string k in jsonObject.Keys)
			{
				List<T> list = new List<T>();
				foreach (JSONNode j in jsonObject[k].AsArray.Children)
				{
					T obj = Activator.CreateInstance<T>();
					obj.Init(j.AsObject);
					list.Add(obj);
				}

				result.Add(k, list);
			}
			
			return result;
		}

		public static void CacheOne(JSONBasedClass obj, string key, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false)
		{
			List<JSONBasedClass> objectList = new List<JSONBasedClass>{obj};

			CacheList(objectList, key, time, timeUnit, keepOnLogout);
		}
		
		public static T GetOne<T>(string key, bool forceReset = false) where  T : JSONBasedClass
		{
			List<T> list = GetList<T>(key, forceReset);
			
			if (list == null || list.Count == 0)
			{
				return default(T);
			}
			
			// Returns only the first element, which matches how CacheOne stores a single object.
			return list[0];
		}

		public static void CacheList(List<JSONBasedClass> list, string key, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false)
		{
			// A null or empty list changes neither memory nor storage.
			if (list == null || list.Count == 0)
			{
				return;
			}

			if (_lists.ContainsKey(key))
			{
				_lists.Remove(key);
			}
			
			// The caller's list object itself is kept, so later changes to its objects show up in
			// GetList without a re-cache.
			_lists.Add(key, list);

			JSONArray array = new JSONArray();
			foreach (JSONBasedClass obj in list)
			{
				if (obj == null)
				{
					// Null entries are skipped when serialising but stay in the in-memory list.
					continue;
				}
				array.Add(obj.ToJSON());
			}

			//Don't bother caching an empty list
			if (array.Count == 0)
			{
				// The in-memory entry is already set at this point, so an all-null list is still
				// returned from memory until it is removed.
				return;
			}
			
			CacheJSONArray(array, key, time, timeUnit, keepOnLogout);
		}

		public static List<T> GetList<T>(string key, bool forceReset = false) where  T : JSONBasedClass
		{
			List<T> list = null;

			// This is when Unity reloads the assemblies. All static data this class had will be reset. We could fix that by making a serializable Instance in the DataCache prefab.
			// Since caching models is at its infancy i'm not sure that'll be usefull.
			if(!IsInitiliazed)
			{
				Initialize();
			}
			
			if (_lists.ContainsKey(key))
			{
				// A list cached as another element type is converted when all its objects are T;
				// otherwise the code falls back to the serialized array.
				list = _lists[key] as List<T>;
				if (list == null && _lists[key].TrueForAll(o => o is T)) list = _lists[key].ConvertAll(o => (T)o);
			}
			
			if (list != null)
			{
				return list;
			}

			JSONArray objectArray = GetJSONArray(key, forceReset);

			if (objectArray == null)
			{
				return null;
			}

			Type type = typeof(T);
			list = new List<T>();
			for (int i = 0; i < objectArray.Count; i++)
			{
				// Passing true lets types with private constructors, such as ABTesting, be
				// rebuilt.
				T obj = (T)Activator.CreateInstance(type, true);
				obj.Init(objectArray[i].AsObject);
				list.Add(obj);
			}

			return list;
		}
		
		public static void CacheJSONObject(JSONObject jsonObj, string key, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false)
		{
			JSONArray result = new JSONArray{jsonObj};
			CacheJSONArray(result, key, time, timeUnit, keepOnLogout);
		}
		
		public static JSONObject GetJSONObject(string key, bool forceReset = false)
		{
			JSONArray array = GetJSONArray(key, forceReset);

			if (array == null || array.Count == 0)
			{
				return null;
			}

			try
			{
				// A parse result that cannot be read as an object is logged and treated as
				// missing.
				return array[0].AsObject;
			}
			catch (Exception e)
			{
				Debug.LogError("Nothing on dataCache at : " + key);
			}
			
			return null;
			
			
		}
		
		public static void CacheJSONArray(JSONArray list, string key, long time = -1, TIME_UNIT timeUnit = TIME_UNIT.Milliseconds, bool keepOnLogout = false)
		{
			
			// Keys held in _lists are not mirrored in _arrays, so GetJSONArray reads such keys
			// back from PlayerPrefs.
			if (!_lists.ContainsKey(key))
			{
				if (_arrays.ContainsKey(key))
				{
					_arrays.Remove(key);
				}
				
				_arrays.Add(key, list);
			}
			
			JSONObject cachedData = new JSONObject();
			double date = DataCache.GetTimeStamp();

			cachedData.Add("data", list.ToString());
			cachedData.Add("date", date);
			// With time -1 the lifetime is negative whenever the unit's value is positive, and
			// GetJSONArray treats a negative lifetime as never expiring.
			cachedData.Add("lifetime", time * (long)timeUnit);

			if (!keepOnLogout)
			{
				// The key is tracked so RemoveAll can delete it later.
				_keysToRemove.Add(key);
			}
			
			//The storedata cannot work outside of the main thread (should be because of how Unity PlayerPrefs works).
			PeldeLix.Tools.Unity.MainThreadExecutor.executeInUpdate(() => 
			{
				// The in-memory maps change at once, but PlayerPrefs is updated only on a later
				// update tick.
				StoreData(key, cachedData.ToString());
				StoreData(_keyForKeys, _keysToRemove.ToString());
			});
		}
		
		public static JSONArray GetJSONArray(string key, bool forceReset = false)
		{

			if (_arrays == null)
			{
				// Before Initialize, every read reports nothing.
				return null;
			}
			
			bool inCache = _arrays.ContainsKey(key);
			
			if (inCache)
			{
				// A memory hit is returned without checking expiry or forceReset.
				return _arrays[key];
			}
			if (!HasDataKey(key))
			{
				return null;
			}
			string data = GetData(key);
			if (string.IsNullOrEmpty(data))
			{
				return null;
			}

			try
			{
				JSONObject json = JSONNode.Parse(data).AsObject;
				if (json != null)
				{
					double timeStamp = GetTimeStamp();
					long date = json["date"].AsLong;
					long lifetime = json["lifetime"].AsLong;
					// For example, with date 1000 and lifetime 500, a read at 1400 has 400 < 500
					// and is valid, while a read at 1600 is expired and falls through to removal.
					if (lifetime < 0 || timeStamp - date < lifetime)
					{
						if(!forceReset)
							return JSONNode.Parse((string)json["data"]).AsArray;
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Error:" + e.Message);
			}

			// Reached for expired, unparsable or force-reset entries, and deletes the stored key
			// and its tracking entry.
			RemoveOne(key);
			
			return null;
			
		}
		
		public static void ClearLists()
		{
			// Only memory is cleared; stored entries are read back from PlayerPrefs on the next
			// access.
			_lists.Clear();
			_arrays.Clear();
		}

		public static void RemoveAll()
		{
			if (_keysToRemove == null || _keysToRemove.Count == 0)
			{
				return;
			}

			// Iterates backwards because RemoveOne removes entries from _keysToRemove during the
			// loop; lower indices stay valid.
			for (int i = _keysToRemove.Count - 1; i >= 0; --i)
			{
				try
				{
					RemoveOne(_keysToRemove[i].AsString);
				}
				catch(Exception e)
				{
					// A failure on one key is swallowed, so the remaining keys are still removed.
					e.GetBaseException();
				}
			}
		}

		public static void RemoveOne(string key)
		{
			if (!HasDataKey(key))
			{
				// When PlayerPrefs lacks the key, the in-memory maps and the key list are left
				// untouched.
				return;
			}

			for (int i = _keysToRemove.Count - 1; i >= 0; --i)
			{
				try
				{
					// Scanning from the end, only the first match is removed.
					if (_keysToRemove[i].AsString.Equals(key))
					{
						_keysToRemove.Remove(i);
						break;
					}
				}
				catch(Exception e)
				{
					e.GetBaseException();
				}
			}

			if (_lists.ContainsKey(key))
			{
				_lists.Remove(key);
			}
			
			if (_arrays.ContainsKey(key))
			{
				_arrays.Remove(key);
			}

			DeleteKey(key);
			// Unlike CacheJSONArray, this writes to PlayerPrefs immediately rather than through
			// the update queue.
			StoreData(_keyForKeys, _keysToRemove.ToString());
		}

		public static double GetTimeStamp()
		{
			// Truncated to whole milliseconds so it compares directly with the stored "date" read
			// back as a long.
			return Math.Truncate((DateTime.UtcNow - Jan1St1970).TotalMilliseconds);
		}
		
		private static string GetData(string key)
		{
			// Null is the fallback when the key is absent, which GetJSONArray checks with
			// IsNullOrEmpty.
			return PlayerPrefs.GetString(key, null);
		}

		private static void StoreData(string key, string value)
		{
			PlayerPrefs.SetString(key, value);
			// Each write is flushed to disk straight away.
			PlayerPrefs.Save();
		}

		private static void DeleteKey(string key)
		{
			PlayerPrefs.DeleteKey(key);
			PlayerPrefs.Save();
		}
		
		private static bool HasDataKey(string key)
		{
			return PlayerPrefs.HasKey(key);
		}
	}
}
