/*
 * Sends analytics events to several providers once all of them report ready. A lazily created
 * singleton builds the Unity and Facebook providers plus a persistent Tenjin component. SendEvent
 * starts a main-thread coroutine for each event. The coroutine creates the instance if needed,
 * polls until every listed provider is ready, then passes the key and parameters to each one. Page
 * views, ad impressions and purchases are thin wrappers that build parameter dictionaries for
 * SendEvent; purchases also go straight to Tenjin.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using PeldeLix.Tools.Extensions;
using PeldeLix.Tools.Unity;

namespace PeldeLix.Module.AnalyticsModule
{
    public class AnalyticsCenter
    {
        private static AnalyticsCenter _instance;
        private List<IAnalyticsProvider> _providers;

        /// <summary>
        /// Held apart from _providers, so it receives only transactions and never holds back
        /// readiness.
        /// </summary>
        private TenjinProvider tenjinProvider;
        
        public enum ADS_TYPE
        {
            Banner,
            Interstitial,
            Rewarded
        }
        
        private AnalyticsCenter()
        {
            DefineProviders();
        }

        private static void Init()
        {
            _instance = new AnalyticsCenter();
        }

        protected virtual void DefineProviders()
        {
            _providers = new List<IAnalyticsProvider>
            {
                new UnityAnalytics()
            };
			_providers.Add(new FacebookAnalytics());

            // DontDestroyOnLoad keeps the Tenjin object, and the connection made in its Awake,
            // alive across scene loads.
            GameObject tenjin = new GameObject("Tenjin");
            tenjinProvider = tenjin.AddComponent<TenjinProvider>();
            UnityEngine.Object.DontDestroyOnLoad(tenjin);
            
            foreach (IAnalyticsProvider provider in _providers)
            {
                provider.Init();
            }
        }

        public static void SendShowPage(string page)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"Page", page}
            };
            SendEvent("SHOW_PAGE", parameters);
        }

        public static void PrintAds(ADS_TYPE type, string location = null,
            Dictionary<string, object> parameters = null)
        {
            string key = "PRINT_ADS";
            Dictionary<string, object> p = new Dictionary<string, object>();
            
            switch (type)
            {
                case ADS_TYPE.Banner:
                    p.Add("Type", "Banner");
                    break;
                case ADS_TYPE.Interstitial:
                    p.Add("Type", "Interstitial");
                    break;
                case ADS_TYPE.Rewarded:
                    p.Add("Type", "Rewarded");
                    break;
                default:
                    // Reached only when an out-of-range integer is cast to ADS_TYPE.
                    throw new ArgumentOutOfRangeException("type", type, null);
            }

            if (location != null)
            {
                p.Add("Location",location);
            }

            if (parameters != null)
            {
                // Caller parameters are added after Type and Location through the Tools.Extensions
                // Add.
                p.Add(parameters);
            }
            SendEvent(key,p);
        }

        /// <summary>
        /// Creates the instance when no event has done it yet.
        /// </summary>
        public static void SendTransaction(string productId, string currencyCode, int quantity, double unitPrice, string transactionId = null, string receipt = null, string signature = null)
        {
            // Created synchronously here because tenjinProvider is used directly rather than
            // through the waiting coroutine.
            if (_instance == null) Init();
            _instance.tenjinProvider.TenjinInstance.Transaction(productId, currencyCode, quantity, unitPrice,transactionId,receipt,signature);
            Dictionary<string, object> p = new Dictionary<string, object>
            {
                {"ID", productId},
                {"CurrencyCode", currencyCode}
            };
            SendEvent("IAP", p);
        }

        public static void SendEvent(string key, Dictionary<string, object> parameters = null)
        {
            // Each call runs its own coroutine, so events sent before the providers are ready are
            // held rather than dropped.
            MainThreadExecutor.executeCoroutine(WaitForInstance(key, parameters));
        }

        private static IEnumerator WaitForInstance(string key, Dictionary<string, object> parameters)
        {
            while (true)
            {
                if (_instance == null)
                {
                    Init();
                    // One frame passes after creating the instance, so the providers started by
                    // DefineProviders get time before the readiness check.
                    yield return new WaitForEndOfFrame();
                    continue;
                }

                bool isReady = true;
                foreach (IAnalyticsProvider provider in _instance._providers)
                {
                    if (!provider.IsReady)
                    {
                        isReady = false;
                    }
                }

                if (isReady)
                {
                    break;
                }

                // Polls every 0.05 seconds for as long as any provider reports not ready.
                yield return new WaitForSeconds(.05f);
            }
            
            if (parameters == null)
            {
                // Providers always receive a dictionary, which is empty when the caller passed
                // none.
                parameters = new Dictionary<string, object>();
            }
            
            foreach (IAnalyticsProvider provider in _instance._providers)
            {
                provider.SendEvent(key, parameters);
            }
        }
    }
}
