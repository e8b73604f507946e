/*
 * Stores the player's name and per-session statistics in a key-value data cache and loads bot
 * names from a random name service. Each statistic lives under three keys: the base key holds the
 * last session, the _total key the running sum and the _best key the highest value seen.
 * SaveLastStats reads the stored best and total values before writing, so it takes one session's
 * figures at a time. TransferToLocalStorage copies values kept in PlayerPrefs under the same keys
 * into the cache. fetchRandomNames replaces the bot name list once a cached or fetched list is
 * available. Instance is set in Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using PeldeLix.Tools.Extensions;

using JSON = PeldeLix.Libs.JSON;
using Cache = PeldeLix.Module.Cache;
using RandomNames = _Shell.Modules.Online.RandomNames.RandomNames;

public class SaveManager : MonoBehaviour
{
  /// <summary>
  /// Assigned in Start, so it is null for any code that runs before then.
  /// </summary>
  public static SaveManager Instance { get; private set; }

  public int hoursToSaveRandomNames = 24;
  public int nbOfNamesToFetch = 100;

  /// <summary>
  /// Null until GetPlayerName or SetPlayerName fills it.
  /// </summary>
  public string playerName { get; private set; }
  public string playerNameKey = "NDIO_PlayerName";
  public string defaultPlayerName { get; private set; }

  private string bestSuffix = "_best";
  private string totalSuffix = "_total";

  private string timePlayedKey = "NDIO_TimePlayedKey";
  private string scoreKey = "NDIO_ScoreKey";
  private string bestScoreKey = "NDIO_BestScoreKey";
  private string totalScoreKey = "NDIO_TotalScoreKey";
  private string killedKey = "NDIO_KilledKey";
  private string foodEatenKey = "NDIO_FoodEatenKey";
  private string timeInBoostKey = "NDIO_TimeInBoostKey";
  private string nbOfBoostKey = "NDIO_NbOfBoostKey";

  private void Start()
  {
    Instance = this;

    defaultPlayerName = "Player";
  }

  public string GetPlayerName()
  {
    // Si le player n'a pas de nom sauvegardé, on le récupère dans le cache
    if(playerName == null) playerName = Cache.DataCache.GetString(playerNameKey, defaultPlayerName);

    // Protection au cas où
    if (playerName.StartsWith("{\"data\""))
    {
      // A stored name that starts with a JSON data wrapper is replaced by the default, both in
      // memory and in the cache.
      playerName = defaultPlayerName;
      Cache.DataCache.CacheValue(defaultPlayerName, playerNameKey, -1, Cache.TIME_UNIT.Milliseconds);
    }

    return playerName;
  }

  // Défini le nom pour le tour de jeu
  public void SetPlayerName()
  {
    // An empty input field falls back to the default name, which is cached with the same -1
    // duration used for every statistic.
    string tempName = GameManager.Instance.uiManager.nameInput.text;
    if (tempName == string.Empty) tempName = defaultPlayerName;

    Cache.DataCache.CacheValue(tempName, playerNameKey, -1, Cache.TIME_UNIT.Milliseconds);
    playerName = tempName;
  }

  // Enregistre les stats donnée en paramètre
  public void SaveLastStats(SessionStats stats)
  {
    // Best and total values are read before any write, so the sums and comparisons use the figures
    // from before this session. A last score of 120 with a stored total of 500 and a best of 100
    // writes 120 to the score key, 620 to its total and 120 to its best.
    SessionStats bestStats = GetBestStats();
    SessionStats totalStats = GetTotalStats();

    Cache.DataCache.CacheValue(stats.timePlayed, timePlayedKey, -1, Cache.TIME_UNIT.Milliseconds);
    Cache.DataCache.CacheValue(stats.timePlayed + totalStats.timePlayed, timePlayedKey + totalSuffix, -1, Cache.TIME_UNIT.Milliseconds);
    if (stats.timePlayed > bestStats.timePlayed) Cache.DataCache.CacheValue(stats.timePlayed, timePlayedKey + bestSuffix, -1, Cache.TIME_UNIT.Milliseconds);


    Cache.DataCache.CacheValue(stats.timeInBoost, timeInBoostKey, -1, Cache.TIME_UNIT.Milliseconds);
    Cache.DataCache.CacheValue(stats.timeInBoost + totalStats.timeInBoost, timeInBoostKey + totalSuffix, -1, Cache.TIME_UNIT.Milliseconds);
    if (stats.timeInBoost > bestStats.timeInBoost) Cache.DataCache.CacheValue(stats.timeInBoost, timeInBoostKey + bestSuffix, -1, Cache.TIME_UNIT.Milliseconds);

    Cache.DataCache.CacheValue(stats.score, scoreKey, -1, Cache.TIME_UNIT.Milliseconds);
    Cache.DataCache.CacheValue(stats.score + totalStats.score, scoreKey + totalSuffix, -1, Cache.TIME_UNIT.Milliseconds);
    if (stats.score > bestStats.score) Cache.DataCache.CacheValue(stats.score, scoreKey + bestSuffix, -1, Cache.TIME_UNIT.Milliseconds);

    // bestScore has no running total; only its last and best values are kept.
    Cache.DataCache.CacheValue(stats.bestScore, bestScoreKey, -1, Cache.TIME_UNIT.Milliseconds);
    if (stats.bestScore > bestStats.bestScore) Cache.DataCache.CacheValue(stats.bestScore, bestScoreKey + bestSuffix, -1, Cache.TIME_UNIT.Milliseconds);

    Cache.DataCache.CacheValue(stats.totalScore, totalScoreKey, -1, Cache.TIME_UNIT.Milliseconds);
    Cache.DataCache.CacheValue(stats.totalScore + totalStats.totalScore, totalScoreKey + totalSuffix, -1, Cache.TIME_UNIT.Milliseconds);
    if (stats.totalScore > bestStats.totalScore) Cache.DataCache.CacheValue(stats.totalScore, totalScoreKey + bestSuffix, -1, Cache.TIME_UNIT.Milliseconds);

    Cache.DataCache.CacheValue(stats.killed, killedKey, -1, Cache.TIME_UNIT.Milliseconds);
    Cache.DataCache.CacheValue(stats.killed + totalStats.killed, killedKey + totalSuffix, -1, Cache.TIME_UNIT.Milliseconds);
    if (stats.killed > bestStats.killed) Cache.DataCache.CacheValue(stats.killed, killedKey + bestSuffix, -1, Cache.TIME_UNIT.Milliseconds);

    Cache.DataCache.CacheValue(stats.foodEaten, foodEatenKey, -1, Cache.TIME_UNIT.Milliseconds);
    Cache.DataCache.CacheValue(stats.foodEaten + totalStats.foodEaten, foodEatenKey + totalSuffix, -1, Cache.TIME_UNIT.Milliseconds);
    if (stats.foodEaten > bestStats.foodEaten) Cache.DataCache.CacheValue(stats.foodEaten, foodEatenKey + bestSuffix, -1, Cache.TIME_UNIT.Milliseconds);

    Cache.DataCache.CacheValue(stats.nbOfBoost, nbOfBoostKey, -1, Cache.TIME_UNIT.Milliseconds);
    Cache.DataCache.CacheValue(stats.nbOfBoost + totalStats.nbOfBoost, nbOfBoostKey + totalSuffix, -1, Cache.TIME_UNIT.Milliseconds);
    if (stats.nbOfBoost > bestStats.nbOfBoost) Cache.DataCache.CacheValue(stats.nbOfBoost, nbOfBoostKey + bestSuffix, -1, Cache.TIME_UNIT.Milliseconds);
  }

  public SessionStats GetBestStats()
  {
    float timePlayed    = Cache.DataCache.GetFloat(timePlayedKey + bestSuffix);
    float timeInBoost   = Cache.DataCache.GetFloat(timeInBoostKey + bestSuffix);

    int score           = Cache.DataCache.GetInt(scoreKey + bestSuffix);
    int bestScore       = Cache.DataCache.GetInt(bestScoreKey + bestSuffix);
    int totalScore      = Cache.DataCache.GetInt(totalScoreKey + bestSuffix);
    int killed          = Cache.DataCache.GetInt(killedKey + bestSuffix);
    int foodEaten       = Cache.DataCache.GetInt(foodEatenKey + bestSuffix);
    int nbOfBoost       = Cache.DataCache.GetInt(nbOfBoostKey + bestSuffix);


    return new SessionStats(timePlayed, score, bestScore, totalScore, killed, foodEaten, timeInBoost, nbOfBoost);
  }
  public SessionStats GetLastStats()
  {
    float timePlayed = Cache.DataCache.GetFloat(timePlayedKey);
    float timeInBoost = Cache.DataCache.GetFloat(timeInBoostKey);

    int score = Cache.DataCache.GetInt(scoreKey);
    int bestScore = Cache.DataCache.GetInt(bestScoreKey);
    int totalScore = Cache.DataCache.GetInt(totalScoreKey);
    int killed = Cache.DataCache.GetInt(killedKey);
    int foodEaten = Cache.DataCache.GetInt(foodEatenKey);
    int nbOfBoost = Cache.DataCache.GetInt(nbOfBoostKey);

    return new SessionStats(timePlayed, score, bestScore, totalScore, killed, foodEaten, timeInBoost, nbOfBoost);
  }
  public SessionStats GetTotalStats()
  {
    float timePlayed = Cache.DataCache.GetFloat(timePlayedKey + totalSuffix);
    float timeInBoost = Cache.DataCache.GetFloat(timeInBoostKey + totalSuffix);

    int score = Cache.DataCache.GetInt(scoreKey + totalSuffix);
    int totalScore = Cache.DataCache.GetInt(totalScoreKey + totalSuffix);
    int killed = Cache.DataCache.GetInt(killedKey + totalSuffix);
    int foodEaten = Cache.DataCache.GetInt(foodEatenKey + totalSuffix);
    int nbOfBoost = Cache.DataCache.GetInt(nbOfBoostKey + totalSuffix);


    // No total is kept for bestScore, so it is passed as 0.
    return new SessionStats(timePlayed, score, 0, totalScore, killed, foodEaten, timeInBoost, nbOfBoost);
  }

  /// <summary>
  /// Stocke les stats sauvegardées en local 
  /// </summary>
  public void TransferToLocalStorage(string suffix = "")
  {
    // When the play-time entry for this suffix, read as a string, starts with a JSON data wrapper,
    // this whole set is skipped.
    if (PlayerPrefs.GetString(timePlayedKey + suffix, string.Empty).StartsWith("{\"data\""))
      return;

    float timePlayed      = PlayerPrefs.GetFloat(timePlayedKey + suffix);
    float timeInBoost     = PlayerPrefs.GetFloat(timeInBoostKey + suffix);
    int score             = PlayerPrefs.GetInt(scoreKey + suffix);
    int totalScore        = PlayerPrefs.GetInt(totalScoreKey + suffix);
    int killed            = PlayerPrefs.GetInt(killedKey + suffix);
    int foodEaten         = PlayerPrefs.GetInt(foodEatenKey + suffix);
    int nbOfBoost         = PlayerPrefs.GetInt(nbOfBoostKey + suffix);

    // bestScore is not read here and is passed as 0, so saveStats writes 0 under the bestScore key
    // for this suffix.
    SessionStats stats = new SessionStats(timePlayed, score, 0, totalScore, killed, foodEaten, timeInBoost, nbOfBoost);
    saveStats(stats, suffix);

    // Only the top-level call with an empty suffix recurses into the _total and _best sets, so
    // each set is copied once.
    if (suffix == string.Empty)
    {
      TransferToLocalStorage(totalSuffix);
      TransferToLocalStorage(bestSuffix);
    }
  }

  public void saveStats(SessionStats stats, string suffix = "")
  {
    // Writes each field under its key plus the suffix as given, with no best or total logic.
    Cache.DataCache.CacheValue(stats.bestScore, bestScoreKey + suffix, -1, Cache.TIME_UNIT.Milliseconds);
    Cache.DataCache.CacheValue(stats.foodEaten, foodEatenKey + suffix, -1, Cache.TIME_UNIT.Milliseconds);
    Cache.DataCache.CacheValue(stats.killed, killedKey + suffix, -1, Cache.TIME_UNIT.Milliseconds);
    Cache.DataCache.CacheValue(stats.nbOfBoost, nbOfBoostKey + suffix, -1, Cache.TIME_UNIT.Milliseconds);
    Cache.DataCache.CacheValue(stats.score, scoreKey + suffix, -1, Cache.TIME_UNIT.Milliseconds);
    Cache.DataCache.CacheValue(stats.timeInBoost, timeInBoostKey + suffix, -1, Cache.TIME_UNIT.Milliseconds);
    Cache.DataCache.CacheValue(stats.timePlayed, timePlayedKey + suffix, -1, Cache.TIME_UNIT.Milliseconds);
    Cache.DataCache.CacheValue(stats.totalScore, totalScoreKey + suffix, -1, Cache.TIME_UNIT.Milliseconds);
  }

  public void fetchRandomNames()
  {
    string key = "NDIO_RANDOM_NAMES";
    // Null when nothing is cached under this key, which is the case that triggers a fetch.
    JSON.JSONArray names = Cache.DataCache.GetJSONArray(key);

    // Applies the list only when it holds at least 20 names; otherwise botNames keeps its current
    // values.
    Action UpdateNames = () =>
    {
      // Check si on l'a en cache ou non
      if (names == null || names.Count < 20)
      {
        return;
      }

      List<string> tempNames = new List<string>();

      int i = 0;
      while (i < names.Count)
      {
        tempNames.Add(names[i]);

        i++;
      }

      GameManager.Instance.botVars.botNames = tempNames;
    };

    // The fetched array is cached for hoursToSaveRandomNames hours and then assigned to the
    // captured names variable, so UpdateNames sees it. Both callbacks run on the main thread, and
    // errors are only logged.
    if (names == null)
    {
      RandomNames.GetRandomUsernames(null, null, nbOfNamesToFetch)
        .ThenInMainThread((array) => {
          Cache.DataCache.CacheJSONArray(array, key, hoursToSaveRandomNames, Cache.TIME_UNIT.Hours, true);
          names = array;

          UpdateNames();
        })
        .CatchInMainThread((err) => {
          Debug.LogError("Error: " + err);
        });
    }
    else
    {
      UpdateNames();
    }
  }
}
