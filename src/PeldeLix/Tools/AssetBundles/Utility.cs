/*
 * Maps the running platform to the platform name used for asset bundles, and holds the name of the
 * bundle output folder as a constant.
 */
using UnityEngine;

namespace PeldeLix.Tools.AssetBundles
{
    public class Utility
    {
        public const string AssetBundlesOutputPath = "AssetBundles";

        public static string GetPlatformName()
        {
            return GetPlatformForAssetBundles(Application.platform);
        }

        private static string GetPlatformForAssetBundles(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                case RuntimePlatform.WebGLPlayer:
                    return "WebGL";
                case RuntimePlatform.WindowsPlayer:
                    return "Windows";
                case RuntimePlatform.OSXPlayer:
                    return "OSX";
                // Any other platform, including every editor platform, returns null, so a caller
                // may get no name and has to handle that.
                default:
                    return null;
            }
        }
    }
}
