using UnityEngine;

namespace PeldeLix.Module.Pooling
{
    /// <summary>
    /// An object that PoolingManager spawns and takes back; it is active only while spawned.
    /// </summary>
    public class PoolObject : MonoBehaviour
    {
        public bool IsSpawned { get; internal set; }

        /// <summary>
        /// The key it was spawned with, so Despawn returns it to the same queue.
        /// </summary>
        public string TypeKey { get; internal set; }

        public virtual void AfterSpawn()
        {
            IsSpawned = true;
            gameObject.SetActive(true);
        }

        public virtual void BeforeDespawn()
        {
            gameObject.SetActive(false);
        }

        public void Despawn()
        {
            PoolingManager.Instance.Despawn(this);
        }
    }
}
