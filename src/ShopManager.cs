/*
 * Builds the car shop at startup. It first copies old PlayerPrefs values into DataCache once, then
 * restores the saved selection, runs Init on each ShopCar and counts unlocked cars and pending
 * animations. It also sends the distinct pack bundle ids to the in-app manager. UpdateShopCarUI
 * chooses each card's buttons, lock visuals and progress from its unlock type and state.
 * nbUnlocked and totalCars feed the progress bar; both exclude PremiumPack entries, and ShopCar
 * also changes nbUnlocked and newCarsToSee.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PeldeLix.Module.Cache;

public class ShopManager : MonoBehaviour {

	public static string selectedKey = "NDIO_SelectedCar";

	public List<GameObject> carPrefabs;
	public ShopCar playersCar;
	public List<ShopCar> shopCars;
	/// <summary>
	/// newCarsToSee counts unlocked cars whose animation is still pending, which drives the shop's
	/// new marker.
	/// </summary>
	public int nbUnlocked, newCarsToSee, totalCars;

	// Use this for initialization
	public IEnumerator Start () {
		// Migration runs before any stored value is read below.
		TransferDataToLocalStorage();
		yield return null;
		GameManager.Instance.uiManager.UpdatePlayerName();
		GameManager.Instance.uiManager.UpdateStats();
		// Falls back to the first car's name when nothing is saved.
		string skinSelected = DataCache.GetString(selectedKey, shopCars[0].name);
		nbUnlocked = 0;
		totalCars = shopCars.Count;
		List<string> bundles = new List<string>();

		foreach(ShopCar s in shopCars)
		{
			if(s.unlockType == UnlockType.PremiumPack)
			{
				// Keeps each bundle id once, yet every pack entry still leaves totalCars.
				if(!bundles.Contains(s.premiumBundleId)) bundles.Add(s.premiumBundleId);
				totalCars--;
			}
			// Must come before UpdateShopCarUI, which uses the references Init sets.
			s.Init();
			if(s.name == skinSelected)
			{
				playersCar = s;
				GameManager.Instance.uiManager.UpdateSelectedCar(s);
			}
			UpdateShopCarUI(s);
			if(s.unlocked && s.unlockType != UnlockType.PremiumPack)
			{
				nbUnlocked++;
				// The stored flag from an earlier session puts the car back in the marker count.
				if(s.ShouldAnimateUnlock()) newCarsToSee++;
			}
		}

		GameManager.Instance.inApManager.Init(bundles);
		GameManager.Instance.uiManager.shopNewMarker.SetActive(newCarsToSee > 0);
		updateUnlockedBar();
		// Runs when the saved name matches no car.
		if(playersCar == null)
		{
			playersCar = shopCars[0];
			UpdateShopCarUI(playersCar);
			GameManager.Instance.uiManager.UpdateSelectedCar(playersCar);
		}
	}

	public void UpdateShopUI()
	{
		// Full recount, used after a pack purchase.
		nbUnlocked = 0;
		foreach(ShopCar s in shopCars)
		{
			UpdateShopCarUI(s);
			if(s.unlocked && s.unlockType != UnlockType.PremiumPack) nbUnlocked++;
		}

		updateUnlockedBar();
	}

	public void updateUnlockedBar()
	{
		GameManager.Instance.uiManager.skinsUnlockedText.text = nbUnlocked + " / " + totalCars;
		// Float division, so 3 of 12 fills the bar to 0.25.
		GameManager.Instance.uiManager.skinsUnlockedBar.fillAmount = (float)nbUnlocked / totalCars;
	}

	public void UpdateShopCarUI(ShopCar sc)
	{
		bool unlocked = sc.isUnlocked();
		// The pack card stays visible only until the pack is bought.
		if(sc.unlockType == UnlockType.PremiumPack)
		{
			sc.gameObject.SetActive(!sc.unlocked);
			return;
		}

		// Only cars without a bundle id get their sprite and lock tint here.
		if(sc.premiumBundleId == string.Empty) changeCarPreview(sc, unlocked);

		if(sc.unlockType == UnlockType.Mobile)
		{
			sc.SetActiveButton("Mobile");
			// Mobile cars with a bundle id keep their current lock visuals.
			if(sc.premiumBundleId != string.Empty) return;

			sc.chains.SetActive(true);
			sc.lockImg.SetActive(true);
		}
		else if(!unlocked)
		{
			// Locked Premium cars stay hidden until their pack is bought.
			if(sc.unlockType == UnlockType.Premium) sc.gameObject.SetActive(false);
			else
			{
				sc.chains.SetActive(true);
				sc.lockImg.SetActive(true);
				// Only counting achievements show a progress bar. Example: Time with progress 90
				// and amount 300 shows both times formatted and fills 0.3.
				if(sc.unlockType == UnlockType.Achievement && sc.achievement.type != AchievementType.Once)
				{
					GameObject b = sc.GetButton("ProgressChallenge");
					Achievement a = sc.achievement;
					int progress = a.getProgress();
					float perc = a.getPercentageOfProgression(progress);
					string text;
					if(a.category == AchievementCategory.Time || a.category == AchievementCategory.BoostTime) text = UIManager.timeFormat(progress) + " / " + UIManager.timeFormat(a.amount);
					else text = progress + " / " + a.amount;
					b.getChildWithName("ProgressText").GetComponent<Text>().text = text;
					b.getChildWithName("ProgressBG").getChildWithName("Bar").GetComponent<Image>().fillAmount = perc;
				} 
				else if(sc.unlockType == UnlockType.Rewarded)
				{
					GameObject b = sc.GetButton("Rewarded");
					int remaining = sc.getRemainingRewarded();
					b.getChildWithName("Text").GetComponent<Text>().text = "x " + remaining;
				}
			}
		}
		else
		{
			if(sc.unlockType == UnlockType.Premium && sc.unlocked) sc.gameObject.SetActive(true);
			// Shows the chains again so the pending unlock animation has something to remove.
			if(sc.ShouldAnimateUnlock()) 
			{
				sc.chains.SetActive(true);
				sc.lockImg.SetActive(true);
			}
			// Returns at once when the chains are hidden, so only cards still showing chains
			// animate.
			sc.MarkToPlayUnlock();
			bool selected = sc == playersCar;
			sc.outLineSelected.SetActive(selected);
			sc.SetActiveButton(selected ? "Selected" : "Select");
		}


	}

	public void updateAllAchievements()
	{
		// checkUnlock may unlock a car and scroll to it, or only refresh its progress.
		foreach(ShopCar sc in shopCars) if(sc.unlockType == UnlockType.Achievement && !sc.unlocked) sc.achievement.checkUnlock();
	}

	void changeCarPreview(ShopCar sc, bool unlocked)
	{
		if(sc.carHolder.sprite != sc.carImage) sc.carHolder.sprite = sc.carImage;
		// Unlocked cars show the plain image, while locked ones are tinted with lockedColorMask.
		sc.carHolder.color = unlocked ? Color.white : sc.lockedColorMask;
	}

	public void TransferDataToLocalStorage()
	{
		string key = "mldiwxuhrfqsdgfliudlfbcqksufkeqsofi";
		if(DataCache.GetInt(key, 0) != 0) return;

		// The guard is written before copying, so later launches skip the migration.
		DataCache.CacheValue(1, key);
		List<string> stringKeys = new List<string> { selectedKey };
		List<string> defaultStr = new List<string>{shopCars[0].name};
		// The key and default lists are matched by index.
		for(int i = 0; i < stringKeys.Count; i++) transferStringToDataCache(stringKeys[i], defaultStr[i]);

		foreach(ShopCar s in shopCars) {
			// Three keys per car, with defaults 0, rewardedCount and 0.
			List<string> intKeys = new List<string> { ShopCar.unlockKey + s.name, ShopCar.remainingRewardedKey + s.name, ShopCar.shouldAnimateUnlockKey + s.name};
			List<int> defaultInt = new List<int> { 0, s.rewardedCount, 0};
			for(int i = 0; i < intKeys.Count; i++) transferIntToDataCache(intKeys[i], defaultInt[i]);
		}

		SaveManager.Instance.TransferToLocalStorage(string.Empty);
		transferStringToDataCache(SaveManager.Instance.playerNameKey, SaveManager.Instance.defaultPlayerName);
		SaveManager.Instance.GetPlayerName();
	}

	public void transferStringToDataCache(string key, string defaultValue)
	{
		string s = PlayerPrefs.GetString(key, defaultValue);
		// A stored string that starts with {"data" is not copied.
		if(s.StartsWith("{\"data\"")) return;
		DataCache.CacheValue(s, key);
	}

	public void transferIntToDataCache(string key, int defaultValue)
	{
		string s = PlayerPrefs.GetString(key, string.Empty);
		// PlayerPrefs returns the default for an entry of another type, so an int entry reads as
		// empty here. Only keys holding a non-empty string are skipped; for the rest, the int or
		// its default is copied.
		if(!string.IsNullOrEmpty(s)) return;

		DataCache.CacheValue(PlayerPrefs.GetInt(key, defaultValue), key);
	}
}
