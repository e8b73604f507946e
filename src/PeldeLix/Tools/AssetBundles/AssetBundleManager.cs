using System.Collections.Generic;
using UnityEngine;

namespace PeldeLix.Tools.AssetBundles
{
    /// <summary>
    /// Holds the loaded bundles by name and the manifest that AssetBundleLoadManifestOperation
    /// loads.
    /// </summary>
    public static class AssetBundleManager
    {
        public static AssetBundleManifest AssetBundleManifestObject { get; set; }

        public static Dictionary<string, LoadedAssetBundle> LoadedAssetBundles { get; } = new Dictionary<string, LoadedAssetBundle>();

        /// <summary>
        /// Null while the bundle is not loaded.
        /// </summary>
        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName)
        {
            LoadedAssetBundle bundle;
            LoadedAssetBundles.TryGetValue(assetBundleName, out bundle);
            return bundle;
        }
    }
}
