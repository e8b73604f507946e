/*
 * Turns game moments into named analytics events. Each public method builds a string-to-object
 * parameter dictionary and hands it through sendEvent to AnalyticsCenter.SendEvent, while printAds
 * forwards ad impressions directly. Values are read from the GameManager and SaveManager
 * singletons at call time, so both must already exist. ShowPage chains into ShowShopPage when the
 * shop opens, and the three shop-page methods read the shop scroll view's CurrentPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PeldeLix.Module.AnalyticsModule;
using UnityEngine;

public enum Page { Menu, Shop, ShopPage, Tutorial }

public class AnalyticsManager : MonoBehaviour
{
    public void printAds(AnalyticsCenter.ADS_TYPE type, string location = null, Dictionary<string, object> parameters = null)
    {
        AnalyticsCenter.PrintAds(type, location, parameters);
    }

    public void ClickSocial(string network)
    {
        var dict = new Dictionary<string, object>();
        dict.Add("Network", network);
        sendEvent("ClickSocial", dict);
    }

    public void ShowPage(Page page, int pageNb = 0)
    {
        var dict = new Dictionary<string, object>();
        // Only ShopPage appends its number: ShowPage(Page.ShopPage, 2) sends "ShopPage2", while
        // ShowPage(Page.Menu, 3) sends "Menu".
        var value = page.ToString() + (page == Page.ShopPage ? pageNb.ToString() : string.Empty);
        dict.Add("Page", value);
        sendEvent("ShowPage", dict);

        // Opening the shop logs two events, "Shop" and then "ShopPageN" for the scroll view's
        // current page. ShowShopPage re-enters ShowPage with Page.ShopPage, so the recursion stops
        // there.
        if (page == Page.Shop)
        {
            var nb = GameManager.Instance.uiManager.shopScrollView.CurrentPage;
            ShowShopPage(nb);
        }
    }

    public void ShowShopPage(int nb)
    {
        ShowPage(Page.ShopPage, nb);
    }
    public void ShowNextShopPage()
    {
        var nb = GameManager.Instance.uiManager.shopScrollView.CurrentPage;
        // Reports the page one past the current one, so CurrentPage 2 sends ShopPage3.
        ShowShopPage(nb + 1);
    }
    public void ShowPreviousShopPage()
    {
        var nb = GameManager.Instance.uiManager.shopScrollView.CurrentPage;
        ShowShopPage(nb - 1);
    }

    public void StartGame(ShopCar sc)
    {
        var dict = new Dictionary<string, object>();
        dict.Add("Car", sc.name);
        dict.Add("PlayerName", SaveManager.Instance.playerName);
        sendEvent("StartGame", dict);
    }

    public void EndGame()
    {
        var dict = new Dictionary<string, object>();
        var last = SaveManager.Instance.GetLastStats();
        // The three stats sets share key names, so the prefixes keep them apart, since
        // Dictionary.Add throws on a duplicate key. "continued" is added once, taken from the last
        // session only.
        AddStatsToDictionary(dict, last);
        AddStatsToDictionary(dict, SaveManager.Instance.GetBestStats(), "best_");
        AddStatsToDictionary(dict, SaveManager.Instance.GetTotalStats(), "total_");
        dict.Add("continued", last.continued);
        sendEvent("EndGame", dict);
    }

    public void SkinUnlock(ShopCar sc)
    {
        var dict = new Dictionary<string, object>();
        dict.Add("Car", sc.name);
        dict.Add("CarsUnlocked", GameManager.Instance.shopManager.nbUnlocked);
        sendEvent("UnlockCar", dict);
    }

    public void ShowRatePopup()
    {
        sendEvent("ShowRatePopup", null);
    }

    private void AddStatsToDictionary(Dictionary<string, object> dict, SessionStats stats, string prefix = "")
    {
        dict.Add(prefix + "timePlayed", stats.timePlayed);
        dict.Add(prefix + "score", stats.score);
        dict.Add(prefix + "killed", stats.killed);
        dict.Add(prefix + "foodEaten", stats.foodEaten);
        dict.Add(prefix + "timeInBoost", stats.timeInBoost);
        dict.Add(prefix + "nbOfBoost", stats.nbOfBoost);
    }

    private void sendEvent(string name, Dictionary<string, object> parameters)
    {
        AnalyticsCenter.SendEvent(name, parameters);
    }

    private string convertToJSON(Dictionary<string, object> d)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("{");
        foreach (var pair in d)
        {
            sb.Append("\"" + pair.Key + "\"")
              .Append(":")
              .Append(pair.Value is string ? "\"" + pair.Value + "\"" : pair.Value)
              .Append(',');
        }
        string tmp = sb.ToString();
        tmp = tmp.TrimEnd(',');
        tmp += "}";
        return tmp;
    }
}
