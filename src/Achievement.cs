/*
 * Defines an editor-made goal that unlocks one shop car. Progress comes from two places: a stored
 * one-time flag, or the best or total session stats from SaveManager. checkUnlock compares that
 * progress with amount, then either unlocks and scrolls to the car or only refreshes its card.
 * markAchivementKey stores a one-time flag and makes the shop re-check every locked achievement
 * car. shopCar must be set first, and ShopCar.Init does this.
 */
using UnityEngine;
using System.Collections.Generic;
using PeldeLix.Module.Cache;

public enum AchievementType { Once, Best, Total }
public enum AchievementCategory { None, Kills, Time, BoostTime, FoodEaten, NbOfBoost }
public enum OneTimeAchievementKey { FirstGame, FirstPlace }

[CreateAssetMenu(menuName = "Achievement", order = 1), System.Serializable]
public class Achievement : ScriptableObject
{

    /// <summary>
    /// Per-session memo shared by every Achievement asset. It is filled lazily by
    /// checkAchievementKey and set by markAchivementKey; getProgress reads DataCache directly
    /// instead.
    /// </summary>
    static Dictionary<OneTimeAchievementKey, bool> achievementsDone = new Dictionary<OneTimeAchievementKey, bool>();
    static string keyPrefix = "NDIO_";

    [Tooltip("If used for time, it is in seconds.")] public int amount;
    public AchievementCategory category;
    public AchievementType type;

    [Header("One Time Achievement Only")]
    public OneTimeAchievementKey oneTimeAchievementKey;
    [HideInInspector] public ShopCar shopCar;

    public int getProgress()
    {
        // A Once achievement reports 0 or 1 from its stored flag and never reads stats.
        if (type == AchievementType.Once) return DataCache.GetInt(keyPrefix + oneTimeAchievementKey, 0) != 0 ? 1 : 0;
        SessionStats stats = type == AchievementType.Best ? SaveManager.Instance.GetBestStats() : SaveManager.Instance.GetTotalStats();

        switch (category)
        {
            case AchievementCategory.Kills:
            return stats.killed;

            case AchievementCategory.Time:
            // Seconds are truncated, so 59.9 becomes 59.
            return (int)stats.timePlayed;

            case AchievementCategory.BoostTime:
            return (int)stats.timeInBoost;

            case AchievementCategory.FoodEaten:
            return stats.foodEaten;

            case AchievementCategory.NbOfBoost:
            return stats.nbOfBoost;

            default: return 0;
        }
    }

    public float getPercentageOfProgression(float progress = -1)
    {
        // -1 means "compute it"; UpdateShopCarUI passes a value it already has. With progress 30
        // and amount 120 this gives 0.25, while 150 is clamped to 1.
        float currentProgress = progress == -1 ? getProgress() : progress;
        return Mathf.Clamp(currentProgress / amount, 0, 1);
    }

    public void checkUnlock() {
        int progress = getProgress();
        // && binds tighter than ||, so counters need progress of at least amount, while Once only
        // needs the flag. Example: amount 10 with progress 10 unlocks.
        if(type != AchievementType.Once && progress >= amount || type == AchievementType.Once && progress > 0)
        {
            shopCar.Unlock(true, false);
            GameManager.Instance.uiManager.scrollToShopCar(shopCar);
        }
        else GameManager.Instance.shopManager.UpdateShopCarUI(shopCar);
    }

    public void SetShopCar(ShopCar sc)
    {
        shopCar = sc;
    }

    public static bool checkAchievementKey(OneTimeAchievementKey key) {
        if(achievementsDone.ContainsKey(key)) return achievementsDone[key];

        // The assignment both memoizes the stored flag and returns it.
        return achievementsDone[key] = DataCache.GetInt(keyPrefix + key, 0) != 0;
    }

    public static void markAchivementKey(OneTimeAchievementKey key)
    {
        // Returns early once a key is marked, so the write and the full rescan happen once per key
        // per session.
        if(achievementsDone.ContainsKey(key) && achievementsDone[key] == true) return;

        DataCache.CacheValue(1, keyPrefix + key);
        achievementsDone[key] = true;
        GameManager.Instance.shopManager.updateAllAchievements();
    }

    void OnValidate()
    {
        // Keeps amount at least 1 when edited in the inspector, because getPercentageOfProgression
        // divides by it.
        if (amount < 1) amount = 1;
        if (type == AchievementType.Once) category = AchievementCategory.None;
    }
}
