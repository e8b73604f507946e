/*
 * Runs one-time upgrade actions when the app version differs from the version stored in DataCache.
 * RegisterPatches initializes the cache, then ApplyPatches compares the stored version with
 * Application.version. If they differ, it stores the new version first and then invokes, in
 * ascending version order, every registered action whose key is above the stored version. Versions
 * are compared numerically, one dot-separated part at a time, by a recursive list comparison.
 */
using PeldeLix.Module.Cache;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PeldeLix.Module.Patching
{
    public static class PatchingApplier
    {
        private static readonly string KEY_VERSION = "PATCH_VERSION";

        public static void RegisterPatches(Dictionary<string, System.Action> patches, string initialVersion = null)
        {
            DataCache.Initialize();
            ApplyPatches(patches, initialVersion);
        }

        private static string GetSavedVersion(string initialVersion)
        {
            var v = DataCache.GetString(KEY_VERSION);
            if(string.IsNullOrEmpty(v))
            {
                // With nothing stored, the fallback is initialVersion or, when that is null, the
                // current app version. In the second case ApplyPatches returns at once, so a first
                // run without initialVersion runs no patches and stores nothing.
                return initialVersion == null ? Application.version : initialVersion;
            }
            return v;
        }

        private static void ApplyPatches(Dictionary<string, System.Action> patches, string initialVersion)
        {
            var actualVersion = Application.version;
            var savedVersion = GetSavedVersion(initialVersion);
            if (savedVersion == actualVersion)
            {
                return;
            }
            // The new version is stored before any action is invoked.
            SaveActualVersion();
            // Example: stored "1.2", keys "1.10", "1.3", "1.2" sort to 1.2, 1.3, 1.10, and only
            // 1.3 then 1.10 run. Keys above the current app version run too.
            var versionsPatches = GetNeededversionsPatch(patches.Keys.ToArray(), savedVersion);
            foreach (var v in versionsPatches)
            {
                if(patches.ContainsKey(v))
                {
                    patches[v].Invoke();
                }
            }
        }

        private static IEnumerable<string> GetNeededversionsPatch(string[] registeredVersions, string savedVersion)
        {
            var v = registeredVersions.ToList();
            v.Sort(CompareVersionString);
            foreach(var r in v)
            {
                if (CompareVersionString(r, savedVersion) > 0)
                    yield return r;
            }
        }

        public static int CompareVersionString(string v1, string v2)
        {
            // A null sorts below any string; two nulls also give -1.
            if (v1 == null)
                return -1;
            if (v2 == null)
                return 1;
            // Each part goes through int.Parse, so a part such as "2b" throws a FormatException.
            var v1Array = v1.Split('.');
            var v2Array = v2.Split('.');
            return (CompareVersionArray(v1Array, v2Array));
        }

        public static int CompareVersionArray(string[] v1Array, string[] v2Array)
        {
            // ToList makes new lists, so the RemoveAt calls below leave the caller's arrays
            // untouched.
            return (CompareVersionList(v1Array.ToList(), v2Array.ToList()));
        }

        public static int CompareVersionList(List<string> v1List, List<string> v2List)
        {
            // When one side runs out of parts it is the smaller one, so "1.2" compares below
            // "1.2.0".
            if (v1List.Count == 0 || v2List.Count == 0)
            {
                if (v1List.Count == 0 && v2List.Count == 0)
                    return 0;
                if (v1List.Count == 0)
                    return -1;
                return 1;
            }
            if (int.Parse(v1List[0]) > int.Parse(v2List[0]))
            {
                return 1;
            }
            if (int.Parse(v1List[0]) < int.Parse(v2List[0]))
            {
                return -1;
            }
            // Drops the equal leading part from both lists and recurses on the rest. This empties
            // the lists passed in.
            v1List.RemoveAt(0);
            v2List.RemoveAt(0);
            return CompareVersionList(v1List, v2List);
        }

        private static void SaveActualVersion()
        {
            DataCache.CacheValue(Application.version, KEY_VERSION, -1, TIME_UNIT.Milliseconds, true);
        }
    }
}
