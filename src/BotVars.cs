using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Bot tuning shared as an asset. Changing defaults here leaves already created assets unchanged.
/// </summary>
[CreateAssetMenu(menuName = "BotVars", order = 1)]
public class BotVars : ScriptableObject {

    /// <summary>
    /// The inspector caps both chances at one half. Values set from code are not clamped.
    /// </summary>
    [Range(0.0f, 0.5f)]
    public float passiveBotsChance = 0.0f; // The chance that the bot will be passive
    [Range(0.0f, 0.5f)]
    public float hardBotsChance = 0.0f; // The chance that the bot will be in hard more instead of medium

    [Header("Names")]
    public List<string> botNames;


    [Header("Generic")]
    public float mapBoundsMultiplier = 0.9f; // Where should the bot target if there's nothing to do
    [Tooltip("Percentage of the car's length")]
    public float proximityDistance = 0.4f; // Distance at which the bot reached its target
    public float timeToFillObjective = 5.0f; // Time for a bot to arrive at a target
    public float rayCastStepAngle = 45f;
    public float runDelay = 1f;

    [Header("Passive")]
    public float minChangeDelay = 1f;   // At min change delay how ofter will the bot change its destion??
    public float maxChangeDelay = 5f;   // At max change delay how ofter will the bot change its destion??

    [Header("Easy")]
    public float easyRadiusDetection = 5.0f;
    public float easyDelayBetweenRescan = 1.0f;

    /// <summary>
    /// Fields under this header are named medium.
    /// </summary>
    [Header("Normal")]

    public float mediumRadiusDetection = 5.0f;

    public float mediumDelayBetweenRescan = 1.0f;

    public float mediumEnemyRadiusDetection = 5.0f;

}
