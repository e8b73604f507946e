using System;
using UnityEngine;

namespace PeldeLix.Tools.AssetBundles
{
    /// <summary>
    /// Loads one asset from a bundle once AssetBundleManager has that bundle loaded; Update must
    /// be called until it returns false.
    /// </summary>
    public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
    {
        protected string m_AssetBundleName;
        protected string m_AssetName;
        protected Type m_Type;
        protected AssetBundleRequest m_Request = null;

        public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, Type type)
        {
            m_AssetBundleName = bundleName;
            m_AssetName = assetName;
            m_Type = type;
        }

        /// <summary>
        /// Starts the asset request as soon as the bundle is loaded; true while it is still
        /// waiting for the bundle.
        /// </summary>
        public override bool Update()
        {
            if (m_Request != null)
                return false;

            LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName);
            if (bundle == null)
                return true;

            m_Request = bundle.m_AssetBundle.LoadAssetAsync(m_AssetName, m_Type);
            return false;
        }

        public override bool IsDone()
        {
            return m_Request != null && m_Request.isDone;
        }

        /// <summary>
        /// Null until the request is done, or when the asset is not a T.
        /// </summary>
        public override T GetAsset<T>()
        {
            if (!IsDone())
                return null;
            return m_Request.asset as T;
        }
    }
}
