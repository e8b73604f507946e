/*
 * Assigns the player a lasting group for each A/B test key and fetches that group's remote
 * configuration. A single lazily loaded instance holds the key-to-group pairs. It is restored from
 * DataCache under "ABTestGroup" and written back after a configuration resolves.
 * GetGroupWithParameters reads the remote configuration, picks a forced, stored or random group,
 * resolves with the matching "config_<group>" object and reports the group through
 * AnalyticsCenter.
 */
using System;
using PeldeLix.Libs.JSON;
using System.Collections.Generic;
using PeldeLix.Module.Cache;
using PeldeLix.Module.LiveOps;
using PeldeLix.Tools;
using UnityEngine;

namespace PeldeLix.Module.AnalyticsModule
{
	public class ABTesting : JSONBasedClass
	{
		private static readonly string CacheKeyABGroup = "ABTestGroup";
		
		private static ABTesting _instance;
		
		/// <summary>
		/// Maps each test key to its chosen group; ToJSON writes the map under "ABValues" and Init
		/// reads it back from there.
		/// </summary>
		Dictionary<string, int> ABvalues;
		
		private ABTesting()
		{
			ABvalues = new Dictionary<string, int>();
		}

		private static ABTesting instance
		{
			get 
			{
				if (_instance == null) {
					Init();
				}
				return _instance;
			}
		}

		/// <summary>
		/// DataCache.GetList creates cached objects with non-public constructors allowed, so the
		/// private constructor is enough; when nothing is cached, a fresh empty instance is used.
		/// </summary>
		private static void Init()
		{
			if (!DataCache.IsInitiliazed) 
			{
				DataCache.Initialize();
			}
			_instance = DataCache.GetOne<ABTesting>(CacheKeyABGroup);
			if (_instance == null) {
				_instance = new ABTesting();
			}
		}
		
		void JSONBasedClass.Init(JSONObject json)
		{
			JSONObject values = json["ABValues"].AsObject;
			ABvalues = new Dictionary<string, int>();
			if (values != null)
			{
				foreach(string key in values.Keys)
				{
					ABvalues.Add(key, values[key].AsInt);
				}
			}
		}

		JSONObject JSONBasedClass.ToJSON()
		{
			JSONObject result = new JSONObject();
			JSONObject valuesJson = new JSONObject();
			foreach(KeyValuePair<string, int> pair in ABvalues)
			{
				valuesJson.Add(pair.Key, pair.Value);
			}

			result.Add("ABValues", valuesJson);
			
			return result;
		}

		private static void Save()
		{
			// A lifetime of -1 with keepOnLogout true makes the entry never expire and keeps it
			// out of the keys DataCache.RemoveAll deletes.
			DataCache.CacheOne(instance, CacheKeyABGroup, -1, TIME_UNIT.Milliseconds, true);
		}
		
		string JSONBasedClass.GetPageIndex(string pageIndexKey)
		{
			return null;
		}

		private static int GetGroup(string key, int number)
		{
			int group = -1;
			if (!instance.ABvalues.TryGetValue(key, out group))
			{
				group = UnityEngine.Random.Range(0, number);
				instance.ABvalues.Add(key, group);
			}
			
			return group;
		}
		
		/// <summary>
		/// Resolves with the remote "config_N" object for the player's group, and rejects when the
		/// configuration has no entry for that group or cannot be read.
		/// </summary>
		public static RSG.IPromise<JSONObject> GetGroupWithParameters(string key, int number)
		{
			RSG.Promise<JSONObject> promise = new RSG.Promise<JSONObject>();
			LiveOpsHandler.GetConfiguration(key).Then(res =>
			{
				int group = 0;
				int forceGroup = -1;
				JSONNode groupNode;
				if (res.TryGetValue("group", out groupNode) && groupNode != null)
				{
					forceGroup = groupNode.AsInt;
				}

				// A "group" value in the remote configuration overrides the stored one and is
				// never recorded in ABvalues.
				if (forceGroup != -1)
				{
					group = forceGroup;
				}
				else if (!instance.ABvalues.TryGetValue(key, out group))
				{
					// Unity's integer Random.Range excludes its maximum, so with number 3 the
					// group is 0, 1 or 2, and a group of 2 selects "config_2".
					group = UnityEngine.Random.Range(0, number);
					instance.ABvalues.Add(key, group);
				}

				JSONObject result = null;
				foreach (string k in res.Keys)
				{
					if (k == "config_" + group)
					{
						result = res[k].AsObject;
						break;
					}
				}

				// Saving happens only when a matching configuration exists, so a newly drawn group
				// with no config is not persisted.
				if (result != null)
				{
					promise.Resolve(result);
					Dictionary<string, object> parameters = new Dictionary<string, object>();
					parameters.Add("GROUP", group);
					parameters.Add("CONFIG", result.ToString());
					AnalyticsCenter.SendEvent("ABTEST_" + key, parameters);
					Save();
				}
				else
				{
					promise.Reject(new Exception ("No configuration founded for group " +group));
				}
			}).Catch(err => promise.Reject(err));

			return promise;
		}

	}
}
