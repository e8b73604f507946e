/*
 * Keeps queues of inactive pooled objects so they can be reused instead of instantiated again.
 * Queues are keyed by the object's runtime type name joined with an optional key string. Spawn
 * takes the first queued object that is not marked spawned, or else instantiates the given prefab.
 * Despawn clears the flag, calls BeforeDespawn and files the object back under the same key. Awake
 * sets the static Instance and starts preloading each listed prefab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PeldeLix.Module.Pooling
{
    public class PoolingManager : MonoBehaviour
    {
        public static PoolingManager Instance { get; private set; }

        [SerializeField]
        List<PoolObject> prefabs;

        [SerializeField]
        List<int> numberNeeded;

        private Dictionary<string, Queue<PoolObject>> _queues;

        private void Awake()
        {
            Instance = this;
            // prefabs and numberNeeded are paired by index, so numberNeeded needs at least as many
            // entries as prefabs.
            for (int i = 0; i < prefabs.Count; i++)
            {
                LoadMultiple(prefabs[i], numberNeeded[i]);
            }
        }

        public void LoadMultiple(PoolObject poolObject, int number)
        {
            StartCoroutine(_LoadMultiple(poolObject, number));
        }

        private IEnumerator _LoadMultiple(PoolObject poolObject, int number)
        {
            for (int i = 0; i < number; i++)
            {
                // Each preload spawns a fresh object and immediately despawns it, which fills the
                // queue for that type under the empty key.
                Spawn(poolObject, string.Empty).Despawn();
                // Waiting for the end of the frame spreads the preload to one instantiation per
                // frame for each coroutine.
                yield return new WaitForEndOfFrame();
            }
        }

        public T Spawn<T>() where T : PoolObject
        {
            return Spawn<T>(Vector3.zero, Quaternion.identity, transform);
        }
        public T Spawn<T>(Vector3 position) where T : PoolObject
        {
            return Spawn<T>(position, Quaternion.identity, transform);
        }
        public T Spawn<T>(Vector3 position, Quaternion rotation) where T : PoolObject
        {
            return Spawn<T>(position, rotation, transform);
        }
        public T Spawn<T>(Vector3 position, Quaternion rotation, Transform parent) where T : PoolObject
        {
            Type t = typeof(T);
            foreach (var v in prefabs)
            {
                // Picks the first prefab whose type is T or a subclass of T, so the order of
                // prefabs decides which one is used.
                if (t.IsAssignableFrom(v.GetType()))
                {
                    return Spawn<T>(v as T, position, rotation, parent, string.Empty);
                }
            }
            Debug.LogError("This type was not specified in the editor. You should use Spawn<T>(T Object) function.");
            return null;
        }

        public T Spawn<T>(T Object, string key = "") where T : PoolObject
        {
            return Spawn<T>(Object, Vector3.zero, Quaternion.identity, transform, key);
        }

        public T Spawn<T>(T Object, Vector3 position, string key = "") where T : PoolObject
        {
            return Spawn<T>(Object, position, Quaternion.identity, transform, key);
        }
        public T Spawn<T>(T Object, Vector3 position, Quaternion rotation, string key = "") where T : PoolObject
        {
            return Spawn<T>(Object, position, rotation, transform, key);
        }

        public T Spawn<T>(T Object, Vector3 position, Quaternion rotation, Transform parent, string key = "") where T : PoolObject
        {
            if (_queues == null)
                _queues = new Dictionary<string, Queue<PoolObject>>();
            Queue<PoolObject> queue = null;
            // Example: a prefab of type Bullet with key "red" uses queue "Bulletred". Despawn
            // builds the same string from GetType().ToString() and TypeKey.
            string qKey = Object.GetType() + key;
            if (_queues.TryGetValue(qKey, out queue) && queue.Count > 0)
            {
                T objInQueue = null;
                lock (queue)
                {
                    // Entries that are already spawned, or that are not of type T, are dequeued
                    // and dropped from the queue. If none is usable, the code falls through to
                    // Instantiate.
                    while (queue.Count > 0 && (objInQueue == null || objInQueue.IsSpawned))
                    {
                        objInQueue = queue.Dequeue() as T;
                    }
                }

                if (objInQueue != null)
                {
                    // Detaching first makes position and rotation apply in world space.
                    // Reparenting then keeps that world pose.
                    objInQueue.transform.SetParent(null);
                    objInQueue.transform.position = position;
                    objInQueue.transform.rotation = rotation;
                    objInQueue.transform.SetParent(parent);
                    objInQueue.AfterSpawn();
                    objInQueue.IsSpawned = true;
                    return objInQueue;
                }
            }
            T component = Instantiate(Object, position, rotation, parent);
            component.AfterSpawn();
            // Only new instances get TypeKey. Reused objects keep the key from when they were
            // created, so they always return to the same queue.
            component.TypeKey = key;
            component.IsSpawned = true;
            return component;
        }

        public void Despawn(PoolObject Object)
        {
            if (Object == null) return;
            string key = Object.GetType().ToString() + Object.TypeKey;
            Queue<PoolObject> queue = null;
            // A queue for a key is created on the first despawn of that key.
            if (!_queues.TryGetValue(key, out queue))
            {
                queue = new Queue<PoolObject>();
                _queues.Add(key, queue);
            }
            Object.IsSpawned = false;
            Object.BeforeDespawn();
            queue.Enqueue(Object);
        }
    }
}
