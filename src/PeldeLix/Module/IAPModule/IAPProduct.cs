/*
 * Describes one store product and registers it in a Unity Purchasing ConfigurationBuilder.
 * Subscriptions are registered with the Apple and Google Play IDs given to SetSubscription, and
 * other types only under bundleId.
 */
using UnityEngine.Purchasing;

namespace PeldeLix.Module.IAPModule
{
    public class IAPProduct
    {
        private readonly string bundleId;
        private readonly ProductType type;

        /// <summary>
        /// Empty until SetSubscription is called; AddToBuilder passes them through unchanged for
        /// subscriptions.
        /// </summary>
        private string appleSubscription = string.Empty;
        private string androidSubscription = string.Empty;

        public IAPProduct(string bundleId, ProductType type)
        {
            this.bundleId = bundleId;
            this.type = type;
        }

        public void SetSubscription(string appleSubscription, string androidSubscription)
        {
            this.appleSubscription = appleSubscription;
            this.androidSubscription = androidSubscription;
        }

        public ConfigurationBuilder AddToBuilder(ConfigurationBuilder builder)
        {
            // Only subscriptions carry per-store IDs; every other type is added under bundleId
            // alone.
            if (type == ProductType.Subscription)
            {
                builder.AddProduct(bundleId, type, new IDs
                {
                    {appleSubscription, AppleAppStore.Name},
                    {androidSubscription, GooglePlay.Name},
                });
            }
            else
            {
                builder.AddProduct(bundleId, type);
            }

            // Returns the same builder to allow chaining.
            return builder;
        }
    }
}
