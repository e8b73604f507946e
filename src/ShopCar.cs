/*
 * Drives one shop card. Init finds its UI children by name and links to ShopManager, so it must
 * run before the other methods. Unlock state is stored in DataCache under a prefix plus the car
 * name, or under premiumBundleId for premium types. Click either selects the car or dispatches by
 * UnlockType to a URL, a rewarded ad, a purchase, or failure haptics. Unlocking writes the state
 * and updates ShopManager counters and UI. The unlock animation waits until the card is fully on
 * screen, and a stored flag keeps it pending across restarts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PeldeLix.Tools.Extensions;
using PeldeLix.Module.Cache;

public enum UnlockType { Default, URL, Rewarded, Achievement, Mobile, Premium, PremiumPack }

public class ShopCar : MonoBehaviour {

	/// <summary>
	/// Each prefix is joined with the car name field to form a storage key.
	/// </summary>
	public static string unlockKey = "NDIO_UnlockedCar_";
	public static string remainingRewardedKey = "NDIO_RemainingRewared_";
	public static string shouldAnimateUnlockKey = "NDIO_ShouldAnimateUnlock_";

	/// <summary>
	/// Filled by Init and matched by GameObject name in GetButton and SetActiveButton.
	/// </summary>
	[HideInInspector] public List<GameObject> otherButtons = new List<GameObject>();

	[HeaderAttribute("Unlock params")]
	public string URL = "http://";
	/// <summary>
	/// Hides Object.name. This value, not the GameObject name, builds the storage keys and the
	/// saved selection.
	/// </summary>
	public new string name;
	public UnlockType unlockType;
	/// <summary>
	/// Number of ads needed, used as the default for the stored remaining count.
	/// </summary>
	public int rewardedCount;
	public Achievement achievement;
	public string premiumBundleId;

	/// <summary>
	/// Reads stored state on every access; the private setter routes through Unlock.
	/// </summary>
	public bool unlocked {
		get {
			return isUnlocked();
		}
		private set {
			Unlock(value);
		}
	}

	[HeaderAttribute("Prefab and UI")]
	public GameObject prefab;
	public Sprite carImage;
	public Color lockedColorMask;
	[HideInInspector] public Image carHolder;
	[HideInInspector] public GameObject selectedButton;
	[HideInInspector] public GameObject selectButton;
	[HideInInspector] public GameObject outLineSelected;
	[HideInInspector] public GameObject chains;
	[HideInInspector] public GameObject lockImg;
	[HideInInspector] public Animator animator;
	ShopManager shopManager;
	bool markedToPlayUnlock = false;
	RectTransform rectTransform;

	public void Init()
	{
		shopManager = GameManager.Instance.shopManager;
		rectTransform = GetComponent<RectTransform>();
		// getChildWithName searches direct children only, so these objects must sit directly under
		// the card.
		carHolder = gameObject.getChildWithName("CarHolder").GetComponent<Image>();
		GameObject buttons = gameObject.getChildWithName("SelectButton");
		selectButton = buttons.getChildWithName("Select");
		selectedButton = buttons.getChildWithName("Selected");
		outLineSelected = gameObject.getChildWithName("OutlineSelected");
		chains = gameObject.getChildWithName("Chain");
		lockImg = gameObject.getChildWithName("Lock");
		animator = GetComponent<Animator>();
		// Stays off until PlayUnlock enables it to run the unlock animation.
		animator.enabled = false;
		// Every button not starting with "Select" goes here, for example "Rewarded",
		// "ProgressChallenge" or "PremiumPack".
		foreach(Transform b in buttons.transform) if(!b.gameObject.name.StartsWith("Select")) otherButtons.Add(b.gameObject);
		// Back-link so the achievement's checkUnlock can unlock this card.
		if(unlockType == UnlockType.Achievement) achievement.shopCar = this;
	}

	public bool isUnlocked()
	{
		// Premium and PremiumPack share the premiumBundleId key. Buying a pack therefore makes
		// every Premium car with the same id read as unlocked.
		return unlockType == UnlockType.Default || ((unlockType == UnlockType.Premium || unlockType == UnlockType.PremiumPack) ? DataCache.GetInt(premiumBundleId, 0) != 0 : DataCache.GetInt(unlockKey + name, 0) != 0);
	}

	void UnlockWithDelay()
	{
		// Called by name through Invoke in UnlockURL.
		Unlock(true, true);
	}

	public void Unlock(bool u = true, bool select = true)
	{
		// Returns when the state already matches, so repeated unlocks never count twice in
		// nbUnlocked.
		if(unlocked == u) return;


		// A pack ignores u. It sets the bundle flag, refreshes the Premium cars of that bundle so
		// they reappear, then recounts the whole shop.
		if(unlockType == UnlockType.PremiumPack)
		{
			DataCache.CacheValue(1, premiumBundleId);
			foreach(ShopCar s in shopManager.shopCars) if(s.unlockType == UnlockType.Premium && s.premiumBundleId == premiumBundleId) shopManager.UpdateShopCarUI(s);
			shopManager.UpdateShopCarUI(this);
			shopManager.UpdateShopUI();
		}
		else
		{
			// Passing false writes 0, which locks the car again; Select then returns early.
			DataCache.CacheValue(u ? 1 : 0, unlockKey + name);
			if(select) Select();
			if(u)
			{
				// Bumps the count instead of recounting all cars.
				shopManager.nbUnlocked++;
				shopManager.updateUnlockedBar();
				shopManager.UpdateShopCarUI(this);
			}

			GameManager.Instance.analyticsManager.SkinUnlock(this);
		}

	}

	public GameObject GetButton(string name)
	{
		if(name == "Select") return selectButton;
		if(name == "Selected") return selectedButton;
		foreach(GameObject g in otherButtons) if(g.name == name) return g;
		// Returns null when no button has that name.
		return null;
	}

	public void SetActiveButton(string name)
	{
		// Leaves only the named button active; an unknown name hides them all.
		selectButton.SetActive(name == "Select");
		selectedButton.SetActive(name == "Selected");
		foreach(GameObject g in otherButtons) g.SetActive(g.name == name);
	}

	public void Click()
	{
		// Clicking the car already in use does nothing.
		if(shopManager.playersCar == this) return;

		// A pack never takes the Select path, so a click always tries to buy it.
		if(unlockType != UnlockType.PremiumPack && isUnlocked()) Select();
		else TryToUnlock();
	}

	public void TryToUnlock()
	{
		if(unlockType == UnlockType.Default) return;
		if(unlockType == UnlockType.URL) UnlockURL();
		else if(unlockType == UnlockType.Rewarded) GameManager.Instance.adsManager.StartRewarded()
			.Then((watched) => {
				// The count only drops when the ad reports it was watched.
				if(watched) watchedRewarded();
				else
					iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.Failure);
			});
		else if(unlockType == UnlockType.PremiumPack) GameManager.Instance.inApManager.buyProduct(premiumBundleId)
			.ThenInMainThread((purchased) => {
				// Unlocks without selecting, because a pack cannot be selected.
				if(purchased) Unlock(true, false);
				else
					iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.Failure);
			})
			.CatchInMainThread(
				(e) => {
					iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.Failure);
				}
			);
		else if(unlockType == UnlockType.Achievement || unlockType == UnlockType.Mobile || unlockType == UnlockType.Premium) iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.Failure);
	}

	public void Select()
	{
		if(unlockType == UnlockType.PremiumPack || !isUnlocked()) return;
		ShopCar prev = shopManager.playersCar;
		shopManager.playersCar = this;
		// Saves the name that ShopManager.Start restores as the selection.
		DataCache.CacheValue(name, ShopManager.selectedKey);
		// Refreshes the old card so it shows Select instead of Selected.
		shopManager.UpdateShopCarUI(prev);
		shopManager.UpdateShopCarUI(this);
		GameManager.Instance.uiManager.UpdateSelectedCar(this);
		iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactHeavy);
	}

	public int getRemainingRewarded()
	{
		// Defaults to rewardedCount until a value is stored. With 3, the first watch logs 3 and
		// stores 2, and the third stores 0 and unlocks.
		return DataCache.GetInt(remainingRewardedKey + name, rewardedCount);
	}

	void watchedRewarded()
	{
		int remaining = getRemainingRewarded();

		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("Car", name);
		data.Add("RemainingBeforeVideo", remaining);
		GameManager.Instance.analyticsManager.printAds(PeldeLix.Module.AnalyticsModule.AnalyticsCenter.ADS_TYPE.Rewarded, "Shop", data); 
		remaining--;

		DataCache.CacheValue(remaining, remainingRewardedKey + name);

		if(remaining <= 0) Unlock(true, true);
		else shopManager.UpdateShopCarUI(this);
	}

	void UnlockURL()
	{
		Tools.openURL(URL);
		// Unlocks one second after opening the link, whatever happens on the page.
		Invoke("UnlockWithDelay", 1F);
	}

	public void OnApplicationFocus(bool focus)
	{
		// A pending animation plays when the app regains focus.
		if(focus && markedToPlayUnlock) PlayUnlock();
	}

	public void MarkToPlayUnlock()
	{
		// Hidden chains mean the card already looks unlocked, so there is nothing to animate.
		if(!chains.activeSelf) return;

		markedToPlayUnlock = true;

		// When visible now, it plays at once with no marker change, because newCarsToSee was not
		// incremented.
		if(Tools.IsFullyVisible(rectTransform)) PlayUnlock(false);
		else
		{
			// When off screen, it counts toward the new marker and stores a flag so Start counts
			// it after a restart, then polls.
			shopManager.newCarsToSee++;
			GameManager.Instance.uiManager.shopNewMarker.SetActive(shopManager.newCarsToSee > 0);
			DataCache.CacheValue(1, shouldAnimateUnlockKey + name);
			GameManager.Instance.StartCoroutine(WaitToPlayUnlock());
		}
	}

	public bool ShouldAnimateUnlock()
	{
		return DataCache.GetInt(shouldAnimateUnlockKey + name, 0) != 0;
	}

	public IEnumerator WaitToPlayUnlock()
	{
		// Polls once a second until PlayUnlock clears the flag; it only plays while the shop is
		// open and the card is fully visible.
		while(markedToPlayUnlock) {
			if(GameManager.Instance.gameStatus != GameStatus.Shop) yield return new WaitForSeconds(1f);
			else if(Tools.IsFullyVisible(rectTransform)) PlayUnlock();
			else yield return new WaitForSeconds(1f);
		}
	}

	public void PlayUnlock(bool updateMarker = true)
	{
		if(!markedToPlayUnlock || !chains.activeSelf) return;

		animator.enabled = true;
		markedToPlayUnlock = false;
		// Clears the stored flag so the animation does not run again on the next launch.
		DataCache.CacheValue(0, shouldAnimateUnlockKey + name);

		// False only when newCarsToSee was never incremented for this card.
		if(!updateMarker) return;
		shopManager.newCarsToSee--;
		GameManager.Instance.uiManager.shopNewMarker.SetActive(shopManager.newCarsToSee > 0);
	}

	public void HideChains()
	{
		chains.SetActive(false);
		lockImg.SetActive(false);
		animator.enabled = false;
	}

	public void changePrice(string price)
	{
		// Writes the price onto the PremiumPack button's Text child.
		GetButton("PremiumPack").getChildWithName("Text").GetComponent<Text>().text = price;
	}

}
