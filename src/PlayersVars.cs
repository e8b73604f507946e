/*
 * Asset created from the editor's menu that groups tunable player values: the random starting
 * score range, bumper width and scale, speeds, trail and camera sizes, boost timing, bounce,
 * invincibility and food dropped on death. It only stores inspector-editable defaults, and no code
 * here reads or combines them.
 */
using UnityEngine;


/// <summary>
/// Unity serializes these fields by name, so renaming one drops its saved value from existing asset
/// files.
/// </summary>
[CreateAssetMenuAttribute(menuName = "PlayersVars", order = 1)]
public class PlayersVars : ScriptableObject {

    /*Vars used to generate random player when player starts the game*/
    public int minRandomStartingScore = 0;
    /*BUMPER Variables*/
    [Header("BumperVars")]
    public float bumperMinWidth;         //at score 0
    public float bumperMaxWidth;         //at max score

    public float bumperMinYScale;
    public float bumperMaxYScale;

    [Header("Speed")]
    [Range(0f, 1080f)]
    public float maxRotationSpeed = 360f;
    /// <summary>
    /// This slider range is three times that of maxRotationSpeed, as is the default value.
    /// </summary>
    [Range(0f, 1080f * 3f)]
    public float maxDriftRotationSpeed = 360f * 3f;
    [Range(0f, 20f)]
    public float speed = 0.2f;
    [Range(0f, 10f)]
    public float minSpeed = 1f;
    [Range(0f, 50f)]
    public float boostSpeed = 0.5f;
    /*Map Variables*/
    [Header("Size")]
    [Range(0.1f, 10f)]
    public float trailStartSize = 1f;
    [Range(0.1f, 50f)]
    public float trailMaxSize = 2.5f;
    public float cameraStartZoom = 5f;
    public float cameraMaxZoom = 10f;

    /*Trail Variables*/

    public float trailStartingDuration = 0.4f;
    public float trailMaxDuration = 5f;
    public float trailDurationPerScore = 0.05f;

    [Header("Score")]
    /*Boost variables*/
    public float boostLossInterval = 1f;
    public int boostLossPerInterval = 10;
    /* Score Variables */
    public float maxSizeScore = 1000f;
    /// <summary>
    /// Upper end of the random starting score, paired with minRandomStartingScore despite the
    /// different capitalisation.
    /// </summary>
    public int maxrandomStartingScore = 1000;




    /*Bounce collision*/
    [Header("Face To Face Bounce")]
    public float bounceForce = 1f;
    public float bounceDuration = 0.5f;
    public float bounceAccelerationDuration = 0.5f;


    /*Invincibility*/
    [Header("Invincibility")]
    public float invincibilityDuration = 3f;
    /// <summary>
    /// The alpha is an opacity fraction, so only values from 0 to 1 are meaningful for a colour.
    /// </summary>
    public float invincibilityAlpha = 0.5f;
    public float invincibilityFlickerDuration = 1f;
    public float invincibilityFlickerSpeed = 0.3f;

    [Header("Misc")]
    public float savePositionFrequency = 0.2f;

    public float maxDriftAngle = 90f;

    public float boostDuration = .5f;
    public float boostCooldown = 2f;
    public float boostDecelerationDuration = 0.25f;

    public int minFoodSpawnOnDeath = 5;
    public int maxFoodSpawnOnDeath = 20;

}
