using UnityEngine;

using RSG;

namespace PeldeLix.Module.ShopOnline
{
    public abstract partial class AnimatedSpriteRenderer
    {
        /// <summary>
        /// Gives the bundle that holds the animations, for example a product's asset bundle.
        /// </summary>
        protected abstract IPromise<AssetBundle> InitAnimations();
    }
}
