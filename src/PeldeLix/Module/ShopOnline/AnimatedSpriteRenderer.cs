/*
 * Loads an AssetBundle through InitAnimations and stores it, setting isReady only after that
 * promise resolves. GetAsset and GetAssetsName both read the stored bundle, so LoadAnimations must
 * finish before either is called.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

using RSG;

using PeldeLix.Tools.Extensions;

namespace PeldeLix.Module.ShopOnline
{
    public abstract partial class AnimatedSpriteRenderer : MonoBehaviour
    {
        public bool isReady { get; private set; }
        private AssetBundle bundle;

        protected IPromise<bool> LoadAnimations()
        {
            return InitAnimations().Then((bundle) => {
                this.bundle = bundle;
                isReady = true;
                return true;
            });
        }

        protected T GetAsset<T>(string key) where T: UnityEngine.Object
        {
            T asset;
            // A key that the bundle cannot resolve to a T gives null rather than an exception.
            if (!bundle.TryGetObject<T>(key, out asset)) return null;
            return asset;
        }

        protected List<string> GetAssetsName()
        {
            return bundle.GetAllAssetNames().ToList();
        }
    }
}
