/*
 * Stores one ReactiveProperty per string key, created on first use by any method. A key is bound
 * to the type parameter it was first used with, and a later access with a different T throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PeldeLix.Module.Notification
{

    public class NotificationPool
    {

        private Dictionary<string, object> notifs;

        internal NotificationPool()
        {
            notifs = new Dictionary<string, object>();
        }


        public ReactiveProperty<T> GetNotification<T>(string key)
        {
            if (notifs.ContainsKey(key))
            {
                // The as cast gives null when the stored property has another type. Example: a key
                // first used with Product and later read as string throws here.
                ReactiveProperty<T> prop = notifs[key] as ReactiveProperty<T>;
                if (prop == null)
                {
                    throw new Exception("The Reactive property you ask is not of the same type.");
                }

                return prop;

            }

            ReactiveProperty<T> nprop = new ReactiveProperty<T>();
            notifs.Add(key, nprop);
            return nprop;
        }

        public void Subscribe<T>(string key, Action<T> action)
        {
            ReactiveProperty<T> tmp = GetNotification<T>(key);
            tmp.Subscribe(action);
        }

        public void SubscribeUntilDestroy<T>(string key, GameObject target, Action<T> action)
        {
            ReactiveProperty<T> tmp = GetNotification<T>(key);
            var subs = tmp.Subscribe(action);
            // Ties the subscription to the target's lifetime, so it is dropped once the target is
            // destroyed.
            subs.TakeUntilDestroy(target);
        }

        public void SetValueAndForceNotify<T>(string key, T value)
        {
            ReactiveProperty<T> notif = GetNotification<T>(key);
            notif.SetValueAndForceNotify(value);
        }
        
        /// <summary>
        /// Re-sends the current value unchanged; for a new key it creates a property with no
        /// subscribers, so nothing fires.
        /// </summary>
        public void ForceNotify<T>(string key)
        {
            ReactiveProperty<T> notif = GetNotification<T>(key);
            notif.NotifyAll();
        }
    }
}
