/*
 * Keeps named NotificationPool instances in a static dictionary that is created on first use.
 * GetPool creates a missing pool, so Default returns the same "default" pool on every call until
 * that pool is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PeldeLix.Module.Notification
{
    /// <summary>
    /// Provide pools of notifications.
    /// </summary>
    public static class NotificationCenter
    {
        private static void Init()
        {
            pools = new Dictionary<string, NotificationPool>();
        }


        private static Dictionary<string, NotificationPool> pools;

        public static NotificationPool Default
        {
            get { return GetPool("default"); }
        }

        public static NotificationPool GetPool(string key = "default") {
            if (pools == null) {
                Init();
            }
            if (pools.ContainsKey(key)) return pools[key];
            NotificationPool pool = new NotificationPool();
            pools.Add(key, pool);
            return pool;
        }

        /// <summary>
        /// After removal, a later GetPool with the same key creates a new empty pool; subscribers
        /// of the removed pool are no longer reached through this key.
        /// </summary>
        public static void DestroyPool(string key) {
            if (pools == null) {
                Init();
            }
            if (pools.ContainsKey(key))
                pools.Remove(key);
        }
    }
}
