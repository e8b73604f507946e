namespace PeldeLix.Tools.Extensions {
    using UnityEngine;

    public static class AssetBundleExtensions {
        /// <summary>
        /// False, with a null asset, when the bundle has no asset of that name and type.
        /// </summary>
        public static bool TryGetObject<T> (this AssetBundle bundle, string key, out T asset) where T : Object {
            asset = bundle.Contains (key) ? bundle.LoadAsset<T> (key) : null;
            return asset != null;
        }
    }
}
