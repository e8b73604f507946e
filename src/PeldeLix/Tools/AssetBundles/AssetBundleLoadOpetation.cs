/*
 * Defines asset bundle load operations that a coroutine can yield. The base class implements
 * IEnumerator so that MoveNext returns true until IsDone does, and subclasses supply Update and
 * IsDone. The simulation variant wraps an object that is already available and is done at once.
 * The manifest variant, once its request finishes, stores the loaded manifest in
 * AssetBundleManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;


namespace PeldeLix.Tools.AssetBundles
{
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public abstract bool Update();

        public abstract bool IsDone();
        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return !IsDone();
        }

        public void Reset()
        {
        }
    }


    public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        public abstract T GetAsset<T>() where T : UnityEngine.Object;
    }


    public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
    {
        UnityEngine.Object m_SimulatedObject;

        public AssetBundleLoadAssetOperationSimulation(UnityEngine.Object simulatedObject)
        {
            m_SimulatedObject = simulatedObject;
        }
        public override T GetAsset<T>()
        {
            // The `as` cast gives null when the wrapped object is not a T.
            return m_SimulatedObject as T;
        }
        public override bool Update()
        {
            return false;
        }

        public override bool IsDone()
        {
            return true;
        }
    }


    public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
    {
        public AssetBundleLoadManifestOperation(string bundleName, string assetName, Type type)
            : base(bundleName, assetName, type)
        {
        }

        public override bool Update()
        {
            // The base Update runs first, then the method returns true while the request is still
            // pending and false once the manifest is stored.
            base.Update();

            if (m_Request != null && m_Request.isDone)
            {
                // The manifest is published only after the request reports done.
                AssetBundleManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest>();
                return false;
            }
            else
                return true;
        }
    }
}
