// Stand-in for Unity IAP's store (UnityEngine.Purchasing): lists the configured products and answers every purchase unpaid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            return AddProduct(id, type, null);
        }

        // The build is Android's, so a product's store id is its Google Play id when one is given.
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId = storeIDs == null ? null : storeIDs.For(GooglePlay.Name);
            products.Add(new ProductDefinition { id = id, storeSpecificId = string.IsNullOrEmpty(storeId) ? id : storeId, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        static volatile bool payNextPurchase;

        // Every product is listed at 0.99 USD.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new List<Product>();
            foreach (ProductDefinition definition in builder.products)
            {
                products.Add(new Product
                {
                    definition = definition,
                    metadata = new ProductMetadata { localizedTitle = definition.id, localizedDescription = "", localizedPrice = 0.99m, localizedPriceString = "$0.99", isoCurrencyCode = "USD" },
                    availableToPurchase = true
                });
            }
            Debug.Log("UnityPurchasing: store initialized with " + products.Count + " products");
            // The listener hears back inside Initialize, before it returns, while Unity's store
            // answers later. Code placed after Initialize therefore runs after OnInitialized here,
            // and OnInitializeFailed is never called.
            listener.OnInitialized(new StoreController(listener, new ProductCollection(products.ToArray())), new ExtensionProvider());
        }

        // Host hook, for a test's own call only: the next InitiatePurchase is paid and goes through ProcessPurchase.
        public static void PayNextPurchase()
        {
            payNextPurchase = true;
        }

        class ExtensionProvider : IExtensionProvider
        {
        }

        class StoreController : IStoreController
        {
            readonly IStoreListener listener;

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            // Answers unpaid (OnPurchaseFailed) unless PayNextPurchase was called.
            public void InitiatePurchase(Product product)
            {
                if (!payNextPurchase)
                {
                    Debug.Log("UnityPurchasing: " + product.definition.id + " not paid");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                payNextPurchase = false;
                product.transactionID = Guid.NewGuid().ToString();
                product.receipt = "{}";
                Debug.Log("UnityPurchasing: " + product.definition.id + " paid");
                // The returned result is dropped: Pending changes nothing here, whereas Unity
                // keeps such a transaction open until it is confirmed.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
        }
    }
}
