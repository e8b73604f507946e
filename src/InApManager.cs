/*
 * Bridges the in-app purchase module and the shop. Init registers each bundle id as a
 * non-consumable product and, once the module is ready, copies its localized price onto the
 * matching premium car. Purchases go through buyProduct. A purchase notification subscribed in
 * Start unlocks every PremiumPack car whose bundle id matches the product.
 */
using System;
using System.Collections.Generic;
using PeldeLix.Libs.JSON;
using PeldeLix.Module.IAPModule;
using PeldeLix.Module.Notification;
using PeldeLix.Tools;
using PeldeLix.Tools.Extensions;
using RSG;
using UnityEngine;
using UnityEngine.Purchasing;

public class InApManager : MonoBehaviour {
    void Start () {
        NotificationCenter.Default.Subscribe(IAPManager.ProductPurchasedNotification, new Action<Product>((product) => {
            var shopManager = GameManager.Instance.shopManager;
            foreach (var car in shopManager.shopCars) {
                if (car.premiumBundleId == product.definition.id && car.unlockType == UnlockType.PremiumPack) {
                    car.Unlock(true, false);
                }
            }
        }));
    }
	public void Init (List<string> bundles) {
        var productIDs = new List<IAPProduct>();
        foreach (var bundle in bundles) {
            productIDs.Add(new IAPProduct(bundle, ProductType.NonConsumable));
        }

        IAPManager.Init(productIDs).Then(configBuilder => {
            foreach (var bundle in bundles) {
                JSONObject localizedInfos = IAPManager.Instance.GetLocalizedInfos(bundle);
                if (localizedInfos != null) {
                    // Bundles with no localized info, or with no matching PremiumPack car, are
                    // skipped.
                    ShopCar currentCar = getShopCarFromBundleID(bundle);
                    if (currentCar != null) {
                        currentCar.changePrice((string)localizedInfos["localizedPriceString"]);
                    }
                }
            }
        });
    }

    public IPromise<bool> buyProduct(string bundle) {
        Promise<bool> prm = new Promise<bool>();
        IAPManager.Instance.BuyProductID(bundle).ThenInMainThread(result => {
            Debug.Log("Result: " + result);
            // prm resolves to true only for a Complete result, and to false when the purchase call
            // fails.
            if (result == PurchaseProcessingResult.Complete) {
                prm.Resolve(true);
            }
        }).Catch(e => {
            Debug.LogError(e.Message);
            prm.Resolve(false);
        });
        return prm;
    }
    public void restoresPruchasesNoPromise () {
        // Calls restorePurchases and ignores the promise it returns.
        restorePurchases();
    }
    public IPromise<bool> restorePurchases () {
        return IAPManager.Instance.RestorePurchases();
    }
    ShopCar getShopCarFromBundleID(string bundle) {
        var shopCars = GameManager.Instance.shopManager.shopCars;
        foreach (var car in shopCars) {
            // Returns the first matching PremiumPack car, or null when none matches.
            if (car.unlockType == UnlockType.PremiumPack && car.premiumBundleId == bundle) {
                return car;
            }
        }
        return null;
    }
}
