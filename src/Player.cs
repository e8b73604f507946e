/*
 * Creates and drives one car, either human or bot: the constructor builds the car object, caches
 * its child parts and tuning values, gives it a score, and turns its colliders off for a short
 * invincibility. Each update reads steering from input or the bot logic, runs the boost cycle
 * (active, slowing down, cooldown), pushes the car back while bouncing, moves it inside the square
 * map, and turns it with a drift model that slows sharp turns. Score changes resize the bumper and
 * the trail lifetime, and for the human also the camera zoom. lose spawns food, destroys the car,
 * and then either ends the session or respawns a bot; PlayerBuilder picks and places the prefab,
 * and SessionStats holds the human's counters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using TMPro;
using UnityEngine;

/// <summary>
/// Not a component, so nothing runs on its own: update and drawGizmos only run when called from
/// outside, and lose destroys obj.
/// </summary>
[System.Serializable]
public class Player
{
    public string name;
    public int score;
    public bool isBot;
    public BotManager botManager;
    public SessionStats stats;
    public ParticleSystem ps;
    public GameObject obj;
    public GameObject bumper;
    public GameObject front;
    public GameObject trail;
    public SpriteRenderer renderer;
    public Rigidbody2D rb;
    public Collider2D bumperCollider;
    public Transform transform;

    // values
    private float maxSpeed;
    private float minSpeed;
    private float boostSpeed;
    private float currentSpeed;
    private float rotationSpeed;
    private float driftRotationSpeed;
    private float driftMaxAngle;
    private float boostLossInterval;
    private int boostLossPerInterval;
    private float boostCooldown;
    private float boostDuration;
    private float boostDecelerationDuration;
    private float currentBoostDuration;
    private bool isOnBoost;
    /// <summary>
    /// Set by Bounce and cleared by updateBouncing once bounceDuration has passed; the trail
    /// collider also reads it to ignore bumper hits from a car that is already bouncing.
    /// </summary>
    public bool isBouncing;
    private bool isAcceleratingAfterBounce;
    private float bounceForce;
    private float bounceDuration;
    private float bounceAccelerationDuration;
    private float currentBounceDuration;
    private float currentBounceAcceleration;
    private bool joystickHidden;
    /// <summary>
    /// Cleared when a boost starts and set again only when the post-boost cooldown completes.
    /// </summary>
    public bool boostAvailable = true;
    /// <summary>
    /// Both timers start far above any real duration, so the deceleration and cooldown branches in
    /// update stay idle until the first boost ends and resets them to zero.
    /// </summary>
    private float currentBoostDeceleration = 10000f;
    private float currentBoostCooldown = 100000f;
    private float staticMouseDelay = 1f;
    /// <summary>
    /// Starts above staticMouseDelay, so the mouse counts as idle until it first moves.
    /// </summary>
    private float staticMouseCurrentTime = 100f;
    private int boostFadeInHash = Animator.StringToHash("FadeIn");
    private int boostFadeOutHash = Animator.StringToHash("FadeOut");
    /// <summary>
    /// Half-width of the square play area; every move clamps x and y to [-bounds, bounds].
    /// </summary>
    private float bounds;

    private Vector3 prevMousePosition;

    /// <summary>
    /// Both lists are trimmed together from their last index, which getOldestPosition treats as the
    /// oldest entry, so they must stay the same length and aligned.
    /// </summary>
    public List<Vector2> oldPositions;
    private List<float> oldPositionsTimestamp;

    private Rigidbody2D rigidBody;
    private bool wasOnBoost;
    private bool tireTrailsActivated;
    public GameObject tireBackLeft, tireBackRight;
    private GameObject tireTrailBackLeft, tireTrailBackRight;
    private GameObject UI;
    private GameObject crownUI;
    /// <summary>
    /// Direction of travel, starting straight up; during a drift it lags behind the sprite's
    /// rotation.
    /// </summary>
    public Vector3 carDirection { get; private set; }
    private int minFoodSpawnOnDeath, maxFoodSpawnOnDeath;
    public Transform raycastStartingPosition;

    /// <summary>
    /// Order matters here: the car and its children must exist before the score is set, because
    /// increaseScore resizes the bumper and trail. stats must also be assigned first, since
    /// increaseScore only updates the camera and stats when stats is non-null.
    /// </summary>
    public Player(GameObject parent = null, bool isBot = true, bool randomScore = true, bool capAtThirdPos = false,
        SessionStats startingStats = null)
    {
        this.isBot = isBot;
        // instantiate player
        obj = PlayerBuilder.getPlayer(parent, isBot);

        // references
        rb = obj.GetComponent<Rigidbody2D>();
        trail = Tools.getChildWithName(Tools.getChildWithName(obj, "TrailPos"), "Trail");
        front = Tools.getChildWithName(obj, "Front");
        ps = trail.GetComponent<ParticleSystem>();
        renderer = obj.GetComponent<SpriteRenderer>();
        rigidBody = obj.GetComponent<Rigidbody2D>();
        bumper = Tools.getChildWithName(obj, "Bumper");
        bumperCollider = bumper.GetComponent<Collider2D>();
        UI = Tools.getChildWithName(obj, "UI");
        crownUI = Tools.getChildWithName(UI, "Crown");
        raycastStartingPosition = Tools.getChildWithName(obj, "RaycastStartingPosition").transform;
        transform = obj.transform;

        GameObject tires = Tools.getChildWithName(obj, "WheelsPos");
        tireBackLeft = Tools.getChildWithName(Tools.getChildWithName(tires, "BackLeft"), "Tire");
        tireBackRight = Tools.getChildWithName(Tools.getChildWithName(tires, "BackRight"), "Tire");

        bounds = GameManager.Instance.mapBounds;

        if (isBot)
        {
            // Bots get a random behaviour profile whose level becomes the object tag, and they
            // lose their ZoneDetector child, so of the cars built here only the human keeps one.
            botManager = BotManager.getRandomBot(this);
            obj.tag = botManager.level.ToString();
            UnityEngine.Object.Destroy(transform.Find("ZoneDetector").gameObject);
        }
        else
        {
            // The camera follows only this car and jumps to it without easing.
            ProCamera2D.Instance.RemoveAllCameraTargets();
            ProCamera2D.Instance.AddCameraTarget(transform);
            ProCamera2D.Instance.MoveCameraInstantlyToPosition(transform.position);
            // Passing earlier stats carries a session over; a fresh SessionStats starts every
            // counter at zero.
            if (startingStats == null) stats = new SessionStats();
            else stats = startingStats;
            obj.tag = "Player";
            prevMousePosition = Input.mousePosition;

            GameManager.Instance.uiManager.setBoostPercentage(1f);
        }

        if (randomScore)
        {
            int minRandom, maxRandom;
            // Both ends are limited by the current third-place score, so the car cannot start
            // above it; for example, third place at 40 with a range of 10 to 60 becomes 10 to 40.
            if (capAtThirdPos)
            {
                int thirdPosScore = GameManager.Instance.uiManager.currentThirdPositionScore;
                minRandom = Mathf.Min(thirdPosScore, GameManager.Instance.playerVars.minRandomStartingScore);
                maxRandom = Mathf.Min(thirdPosScore, GameManager.Instance.playerVars.maxrandomStartingScore);
            }
            else
            {
                minRandom = GameManager.Instance.playerVars.minRandomStartingScore;
                maxRandom = GameManager.Instance.playerVars.maxrandomStartingScore;
            }

            // Integer Random.Range leaves out maxRandom unless both ends are equal; for the human,
            // this start score also counts as food eaten in stats.
            increaseScore(UnityEngine.Random.Range(minRandom, maxRandom));
        }
        // The carried score is restored without counting it again as food eaten.
        else { if (!isBot) score = stats.score; increaseScore(0); }

        // The name is also copied to obj.name, which the trail collision code uses to find the
        // Player.
        name = isBot ? GameManager.Instance.roomManager.getRandomName() : SaveManager.Instance.GetPlayerName();

        obj.name = name;
        Tools.getChildWithName(UI, "Name").GetComponent<TextMeshPro>().text = name;
        PlayersVars pValues = GameManager.Instance.playerVars;
        this.maxSpeed = pValues.speed;
        this.minSpeed = pValues.minSpeed;
        this.currentSpeed = maxSpeed;
        this.boostSpeed = pValues.boostSpeed;
        this.rotationSpeed = pValues.maxRotationSpeed;
        this.driftRotationSpeed = pValues.maxDriftRotationSpeed;
        this.driftMaxAngle = pValues.maxDriftAngle;

        boostLossInterval = pValues.boostLossInterval;
        boostLossPerInterval = pValues.boostLossPerInterval;
        this.boostCooldown = pValues.boostCooldown;
        this.boostDuration = pValues.boostDuration;
        boostDecelerationDuration = pValues.boostDecelerationDuration;

        bounceForce = pValues.bounceForce;
        this.bounceDuration = pValues.bounceDuration;
        bounceAccelerationDuration = pValues.bounceAccelerationDuration;

        minFoodSpawnOnDeath = pValues.minFoodSpawnOnDeath;
        maxFoodSpawnOnDeath = pValues.maxFoodSpawnOnDeath;

        oldPositions = new List<Vector2>();
        oldPositionsTimestamp = new List<float>();
        this.carDirection = Vector3.up;

        // The boost trail stays off until a boost starts; update toggles it on each boost edge.
        trail.GetComponent<ParticleSystem>().enableEmission = false;

        // The coroutine runs on the GameManager because Player is not a MonoBehaviour and cannot
        // start coroutines itself.
        GameManager.Instance.StartCoroutine(startInvincibility());
    }

    /// <summary>
    /// Per-frame step: frameDir x and y carry steering and z flags a boost press. The order is
    /// boost state, bounce, movement, trail trimming, then rotation, and several early returns skip
    /// the later steps.
    /// </summary>
    public void update()
    {
        // An exception is logged and ends this car's update for the frame without reaching the
        // caller.
        try
        {
            // update move direction
            Vector3 frameDir = Vector2.zero;
            var useBoost = false;
            if (isBot)
            {
                frameDir = botManager.calculate();
            }
            else
            {
                frameDir = getInputButtons();

                // The joystick is told to hide on release only on the first frame without input;
                // joystickHidden stops this from repeating.
                if (frameDir.x == 0 && frameDir.y == 0 && !joystickHidden)
                {
                    GameManager.Instance.joystick.HideOnRelease = true;
                    joystickHidden = true;
                }

                stats.timePlayed += Time.deltaTime;
            }

            // A boost that is running keeps going until boostDuration whatever the input; starting
            // a new one needs an available boost and a press this frame.
            if (wasOnBoost && currentBoostDuration < boostDuration) useBoost = true;
            else useBoost = boostAvailable && frameDir.z != 0;

            // handle boost start & end
            if (useBoost != wasOnBoost)
            {
                // Runs only when the boost state changes, so the trail, UI fade, camera shake and
                // counters switch once per edge rather than every frame.
                isOnBoost = useBoost;

                if (!isBot)
                {
                    GameManager.Instance.uiManager.boostUI.SetTrigger(useBoost ? boostFadeInHash : boostFadeOutHash);
                }

                // When a bot's boost ends, its chase target is dropped.
                if (isBot && !useBoost) botManager.resetEnemyTarget();

                var boostTrail = trail.GetComponent<ParticleSystem>();
                if (boostTrail != null) boostTrail.enableEmission = useBoost;

                if (useBoost)
                {
                    currentBoostDuration = 0f;
                    boostAvailable = false;
                    if (!isBot) stats.nbOfBoost++;
                }
                else
                {
                    // Ending a boost restarts both the speed ramp-down and the cooldown timers.
                    currentBoostDeceleration = 0f;
                    currentBoostCooldown = 0f;
                }

                if (!isBot)
                {
                    if (useBoost) ProCamera2DShake.Instance.ConstantShake(GameManager.Instance.uiManager.boostPreset);
                    else ProCamera2DShake.Instance.StopConstantShaking(0.3f);
                }

                wasOnBoost = useBoost;
            }

            if (useBoost)
            {
                currentBoostDuration += Time.deltaTime;
                // Cleared locally so the rest of this frame, in getFrameSpeed and Drift, no longer
                // treats the car as boosting; the end edge itself comes next frame, when the
                // expired duration and boostAvailable being false make useBoost false.
                if (currentBoostDuration >= boostDuration) useBoost = false;
                if (!isBot)
                {
                    // The boost gauge drains from 1 to 0 over the boost.
                    GameManager.Instance.uiManager.setBoostPercentage(1 - (currentBoostDuration / boostDuration));
                    stats.timeInBoost += Time.deltaTime;
                }
            }
            else
            {
                if (currentBoostDeceleration < boostDecelerationDuration)
                {
                    currentBoostDeceleration += Time.deltaTime;
                    // Speed eases from boostSpeed down to maxSpeed; for example, boostSpeed 20,
                    // maxSpeed 10 and a 0.5 s deceleration give 15 after 0.25 s. Drift may
                    // overwrite currentSpeed later in the same frame.
                    var boostBrakeLerp =
                        1f - Mathf.Clamp01(currentBoostDeceleration / boostDecelerationDuration);

                    currentSpeed = Mathf.Lerp(maxSpeed, boostSpeed, boostBrakeLerp);
                }

                // The gauge refills from 0 to 1 over boostCooldown, and a new boost unlocks when
                // it is full.
                if (currentBoostCooldown < boostCooldown)
                {
                    currentBoostCooldown += Time.deltaTime;
                    if (!isBot) GameManager.Instance.uiManager.setBoostPercentage(currentBoostCooldown / boostCooldown);

                    if (currentBoostCooldown >= boostCooldown)
                        boostAvailable = true;
                }
            }

            if (transform == null) return;
            // While bouncing, normal movement and steering are skipped; only the frame in which
            // the bounce finishes carries on into movement.
            if (isBouncing)
            {
                bool bounced = updateBouncing();
                if (!bounced) return;
            }

            // update player position
            var frameSpeed = getFrameSpeed(useBoost);
            // The car moves along carDirection, not the sprite's facing, which is what makes a
            // drift visible; the result is clamped to the square map.
            var nextPosition = transform.position + carDirection * frameSpeed * Time.deltaTime;
            transform.position = new Vector3(
                Mathf.Clamp(nextPosition.x, -bounds, bounds),
                Mathf.Clamp(nextPosition.y, -bounds, bounds),
                nextPosition.z);

            // update trail and collider
            if (oldPositions.Count > 0)
            {
                // At most one entry is dropped per frame, the one at the last index, once its age
                // reaches the trail lifetime minus savePositionFrequency.
                var idx = oldPositionsTimestamp.Count - 1;
                if (oldPositionsTimestamp[idx] <= Time.time - ps.main.startLifetimeMultiplier +
                    GameManager.Instance.playerVars.savePositionFrequency)
                {
                    oldPositions.RemoveAt(idx);
                    oldPositionsTimestamp.RemoveAt(idx);
                }
            }

            // With no steering, or steering equal to the travel direction, the rotation snaps back
            // onto carDirection and Drift is skipped, which ends any drift in one frame.
            if ((frameDir.x == 0 && frameDir.y == 0) || (frameDir == carDirection))
            {
                var foreward = Quaternion.Euler(0, 0, Tools.vector3ToAngle(carDirection));
                transform.rotation = foreward;
                return;
            }

            // update player rotation
            Drift(frameDir, useBoost);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Returns false while the push-back is still running and true on the frame it ends; on that
    /// frame it also starts the post-bounce acceleration from zero speed.
    /// </summary>
    private bool updateBouncing()
    {
        currentBounceDuration += Time.deltaTime;
        if (currentBounceDuration >= bounceDuration)
        {
            isBouncing = false;
            isAcceleratingAfterBounce = true;
            currentBounceAcceleration = 0;
            currentSpeed = 0;
            return true;
        }

        // Push-back speed decays linearly from maxSpeed * bounceForce to 0; for example, with
        // bounceDuration 0.4 s it is at 75% of that after 0.1 s.
        var lerpAmount = 1f - (currentBounceDuration / bounceDuration);

        var bounceSpeed = Mathf.Lerp(0, maxSpeed, lerpAmount);
        // Subtracting carDirection moves the car backwards without changing where it faces.
        var nextPosition = transform.position - carDirection * bounceSpeed * Time.deltaTime * bounceForce;
        transform.position = new Vector3(
            Mathf.Clamp(nextPosition.x, -bounds, bounds),
            Mathf.Clamp(nextPosition.y, -bounds, bounds),
            nextPosition.z);
        return false;
    }

    /// <summary>
    /// Picks this frame's speed: the ramp after a bounce comes first, then boost speed; otherwise
    /// currentSpeed stays as the drift and deceleration logic left it.
    /// </summary>
    private float getFrameSpeed(bool onBoost)
    {
        if (isAcceleratingAfterBounce)
        {
            currentBounceAcceleration += Time.deltaTime;

            if (currentBounceAcceleration < bounceAccelerationDuration)
            {
                var lerpAmount = currentBounceAcceleration / bounceAccelerationDuration;
                // Ramps from 0 toward boost or normal speed; for example, maxSpeed 10 and a 1 s
                // ramp give 3 after 0.3 s.
                currentSpeed = Mathf.LerpUnclamped(0, onBoost ? boostSpeed : maxSpeed, lerpAmount);
            }
            else
            {
                // Ramp done: the car is at full speed, and the tire trails may turn off now that
                // the acceleration flag is clear.
                currentSpeed = onBoost ? boostSpeed : maxSpeed;
                isAcceleratingAfterBounce = false;
                ActivateTireTrails(false);
            }
        }
        else if (onBoost)
        {
            currentSpeed = boostSpeed;
        }

        return currentSpeed;
    }

    /// <summary>
    /// Two-speed turning: the sprite swings toward the input at driftRotationSpeed, carDirection
    /// follows the sprite more slowly at rotationSpeed, and the gap between them is the drift
    /// angle.
    /// </summary>
    private void Drift(Vector3 dir, bool onBoost)
    {
        // get next rotation (keeping the same Z)
        var angle = Mathf.Atan2(-dir.x, dir.y) * Mathf.Rad2Deg;
        // Atan2(-x, y) measures the angle from straight up, counter-clockwise, which matches the z
        // rotation; for example, input (1, 0) gives -90 degrees, facing right.
        var targetRot = Quaternion.Euler(new Vector3(0, 0, angle));
        var nextRotation =
            Quaternion.RotateTowards(transform.rotation, targetRot, driftRotationSpeed * Time.deltaTime);

        // assign calculated rotation
        transform.rotation = nextRotation;
        // The name and crown UI stay upright whatever the car's rotation.
        UI.transform.rotation = Quaternion.identity;

        var prevUserRotQ = Quaternion.Euler(0, 0, Tools.vector3ToAngle(carDirection));
        var targetUserRotQ = Quaternion.RotateTowards(prevUserRotQ, nextRotation, rotationSpeed * Time.deltaTime);
        var distance = Tools.getDistanceInDegrees(nextRotation.eulerAngles.z, targetUserRotQ.eulerAngles.z);

        // Tire marks appear once the drift angle passes 15 degrees; ActivateTireTrails forces them
        // on during a boost or bounce anyway.
        ActivateTireTrails(distance > 15);

        // max drift
        if (distance > driftMaxAngle)
        {
            // Past driftMaxAngle, the travel direction is pinned driftMaxAngle degrees from the
            // sprite, on the side shouldIncrement picks, so the gap never grows beyond it.
            var shouldIncrement =
                Tools.shouldIncrement(nextRotation.eulerAngles.z, targetUserRotQ.eulerAngles.z);
            targetUserRotQ = Quaternion.Euler(0, 0,
                nextRotation.eulerAngles.z + driftMaxAngle * (shouldIncrement ? 1 : -1));
        }

        carDirection = Tools.angleToVector3(targetUserRotQ.eulerAngles.z);

        // During a boost or the post-bounce ramp, speed is set elsewhere, so the drift slowdown
        // applies only in normal driving.
        if (onBoost || isAcceleratingAfterBounce) return;

        distance = Mathf.Min(distance, driftMaxAngle);
        // Speed falls linearly from maxSpeed with no drift to minSpeed at the maximum drift; for
        // example, max 10, min 6, driftMaxAngle 40 and a 20 degree drift give 0.5 * 4 + 6 = 8.
        var lerp = 1f - (distance / driftMaxAngle);
        var diff = maxSpeed - minSpeed;
        currentSpeed = Mathf.Clamp(lerp * diff + minSpeed, minSpeed, maxSpeed);
    }

    /// <summary>
    /// Starts a push-back; calling it again during a bounce restarts its timers.
    /// </summary>
    public void Bounce()
    {
        currentBounceDuration = 0;
        currentBounceAcceleration = 0;
        isBouncing = true;
        if (!tireTrailsActivated) ActivateTireTrails(true);
    }

    /// <summary>
    /// Steers toward the cursor while it has moved within the last staticMouseDelay seconds, and
    /// falls back to the buttons once it has been still that long; z comes from a click or jump
    /// press.
    /// </summary>
    private Vector3 getInputMouse()
    {
        var result = Vector3.zero;
        var mouse = Input.mousePosition;

        // mouse still for x seconds
        if (mouse == prevMousePosition)
            staticMouseCurrentTime += Time.deltaTime;
        else
            staticMouseCurrentTime = 0;

        // prevMousePosition is refreshed only here, so in button mode the idle timer keeps running
        // until the mouse moves.
        if (staticMouseCurrentTime < staticMouseDelay)
        {
            prevMousePosition = mouse;
            mouse = Camera.main.ScreenToWorldPoint(mouse);
            mouse.z = 0;
            result = mouse - transform.position;
        }
        else
        {
            result = getInputButtons();
        }

        result.z = Input.GetMouseButtonDown(0) || CnControls.CnInputManager.GetButtonDown("Jump") ? 1 : 0;
        return result.normalized;
    }

    /// <summary>
    /// z is 1 only on the frame the jump button goes down, so a boost starts on the press, not
    /// while it is held.
    /// </summary>
    private Vector3 getInputButtons()
    {
        Vector3 dir = new Vector3();
        dir.x = CnControls.CnInputManager.GetAxis("Horizontal");
        dir.y = CnControls.CnInputManager.GetAxis("Vertical");
        dir.z = CnControls.CnInputManager.GetButtonDown("Jump") ? 1 : 0;
        return dir;
    }

    /// <summary>
    /// Food is spawned while obj still exists, because spawnFoodOnCorpse reads its position; the
    /// human branch then ends the session, and the bot branch spawns a replacement bot.
    /// </summary>
    public void lose()
    {
        // destroy player
        UnityEngine.Object.Instantiate(GameManager.Instance.explosionPrefab, transform.position, Quaternion.identity,
            GameManager.Instance.tempObjectsHolder);
        spawnFoodOnCorpse();

        if (!isBot)
            GameManager.Instance.player = null;
        UnityEngine.Object.Destroy(obj);

        if (!isBot)
        {
            GameManager.Instance.gameStatus = GameStatus.End;
            SaveManager.Instance.SaveLastStats(stats);

            // On the first game the achievement is marked and the shop opens after 2 s; otherwise
            // the continue offer shows if available, and if not the game goes back home.
            if (!Achievement.checkAchievementKey(OneTimeAchievementKey.FirstGame))
            {
                Achievement.markAchivementKey(OneTimeAchievementKey.FirstGame);
                GameManager.Instance.StartCoroutine(goToUnlockedCar());
            }
            else if (ContinueManager.Instance.shouldShowContinue)
            {
                ContinueManager.Instance.showContinue(stats);
            }
            else
            {
                GameManager.Instance.analyticsManager.EndGame();
                GameManager.Instance.goBackHome(2f, true);
            }

            // The camera is detached from the destroyed car and held where it was.
            Vector3 camPos = Camera.main.transform.position;

            ProCamera2D.Instance.RemoveAllCameraTargets();
            ProCamera2D.Instance.MoveCameraInstantlyToPosition(camPos);
            ProCamera2DShake.Instance.StopConstantShaking(0.3f);

            GameManager.Instance.uiManager.UpdateStats();
            GameManager.Instance.shopManager.updateAllAchievements();
        }
        else
        {
            GameManager.Instance.roomManager.SpawnBot(true, true);
        }
    }

    /// <summary>
    /// Waits one frame after opening the shop before scrolling its view to screen 5.
    /// </summary>
    private IEnumerator goToUnlockedCar()
    {
        yield return new WaitForSeconds(2f);

        GameManager.Instance.GoToShop();

        yield return null;
        GameManager.Instance.uiManager.shopScrollView.GoToScreen(5);
    }

    public override string ToString()
    {
        return name + " (" + score + ")";
    }

    /// <summary>
    /// Applies a score change and refreshes everything derived from score; with s &lt;= 0 it only
    /// refreshes, so increaseScore(0) updates the visuals without touching the stats counters.
    /// </summary>
    public void increaseScore(int s)
    {
        score += s;
        updateBumperFromScore();
        var main = ps.main;
        // Trail lifetime grows with score up to trailMaxDuration; for example, a start of 1, 0.01
        // per point and a max of 3 give 2.5 at score 150 and 3 from score 200. The trail trimming
        // in update reads this lifetime.
        main.startLifetimeMultiplier = Mathf.Min(GameManager.Instance.playerVars.trailMaxDuration,
            GameManager.Instance.playerVars.trailStartingDuration + (score *
                                                                     GameManager.Instance.playerVars
                                                                         .trailDurationPerScore));
        // Bots have no stats, so they stop here and never change the camera zoom.
        if (stats == null) return;

        Camera.main.orthographicSize = getCameraZoomFromScore();
        stats.score = score;
        if (s <= 0) return;

        stats.foodEaten++;
        stats.bestScore = Mathf.Max(stats.score, stats.bestScore);
        stats.totalScore += s;
    }

    /// <summary>
    /// Body and bumper colliders stay off for invincibilityDuration after spawning; if the car is
    /// destroyed in the meantime, the null check leaves its colliders alone.
    /// </summary>
    private IEnumerator startInvincibility()
    {
        var bodyCollider = obj.GetComponent<Collider2D>();
        bodyCollider.enabled = false;
        bumperCollider.enabled = false;
        yield return new WaitForSeconds(GameManager.Instance.playerVars.invincibilityDuration);
        if (obj != null)
        {
            bodyCollider.enabled = true;
            bumperCollider.enabled = true;
        }
    }

    /// <summary>
    /// Bumper width and vertical scale grow linearly with score and reach their maximum at
    /// maxSizeScore.
    /// </summary>
    private void updateBumperFromScore()
    {
        var playerVars = GameManager.Instance.playerVars;
        var max = playerVars.maxSizeScore;
        var percentage = Mathf.Min(1f, score / max);

        var minX = playerVars.bumperMinWidth;
        var maxX = playerVars.bumperMaxWidth;
        var diffX = maxX - minX;
        var sizeX = minX + percentage * diffX;

        var minY = playerVars.bumperMinYScale;
        var maxY = playerVars.bumperMaxYScale;
        var diffY = maxY - minY;
        var sizeY = minY + percentage * diffY;

        Tools.setScale(bumper, 1, sizeY, 1);

        // Width is set through the sprite renderer's size rather than the transform scale, while
        // height uses the y scale.
        SpriteRenderer sr = bumper.GetComponent<SpriteRenderer>();
        var newSize = sr.size;
        newSize.x = sizeX;
        sr.size = newSize;
    }

    /// <summary>
    /// Uses the same score-to-size interpolation as the bumper, between trailStartSize and
    /// trailMaxSize.
    /// </summary>
    private float getTrailScaleFromScore()
    {
        var playerVars = GameManager.Instance.playerVars;
        var max = playerVars.maxSizeScore;
        var min = playerVars.trailStartSize;
        var maxS = playerVars.trailMaxSize;
        var diff = maxS - min;
        var percentage = Mathf.Min(1f, score / max);

        return min + percentage * diff;
    }

    /// <summary>
    /// Orthographic size rises with score from cameraStartZoom to cameraMaxZoom, so a bigger car
    /// sees more of the map.
    /// </summary>
    private float getCameraZoomFromScore()
    {
        var playerVars = GameManager.Instance.playerVars;
        var max = playerVars.maxSizeScore;
        var min = playerVars.cameraStartZoom;
        var maxS = playerVars.cameraMaxZoom;
        var diff = maxS - min;
        var percentage = Mathf.Min(1f, score / max);

        return min + percentage * diff;
    }

    /// <summary>
    /// Needs a non-empty list; the last index holds the oldest position.
    /// </summary>
    private Vector2 getOldestPosition()
    {
        return oldPositions[oldPositions.Count - 1];
    }

    /// <summary>
    /// Corpse food is counted in big-food units: score is clamped to [bigFoodScore * min,
    /// bigFoodScore * max], divided by bigFoodScore as an integer, and one is added; for example,
    /// big food 10, limits 2 and 8, and score 35 give 3 + 1 = 4 spawns.
    /// </summary>
    private void spawnFoodOnCorpse()
    {
        var bigFoodScore = GameManager.Instance.foodSpawner.bigFoodScore;
        var minPoints = bigFoodScore * minFoodSpawnOnDeath;
        var maxPoints = bigFoodScore * maxFoodSpawnOnDeath;

        var pointsOnCorpse = Mathf.Clamp(score, minPoints, maxPoints);

        // add 1 so we replace the object vanished
        var nbBigFood = (pointsOnCorpse / bigFoodScore) + 1;
        for (var i = 0; i < nbBigFood; i++)
            GameManager.Instance.foodSpawner.SpawnFood(transform.position, 1);
    }

    /// <summary>
    /// Turns the two rear-tire trails on or off; an active boost, bounce or post-bounce ramp forces
    /// them on, and a request that matches the current state does nothing.
    /// </summary>
    public void ActivateTireTrails(bool b)
    {
        if (isOnBoost || isBouncing || isAcceleratingAfterBounce) b = true;
        if (tireTrailsActivated == b) return;
        if (tireTrailsActivated)
        {
            Transform tempHolder = GameManager.Instance.tempObjectsHolder;
            // Turning off moves the trails into the shared temp holder, so the marks stay on the
            // ground until they are destroyed after tireTrailDuration.
            tireTrailBackLeft.transform.parent = tempHolder;
            UnityEngine.Object.Destroy(tireTrailBackLeft, GameManager.Instance.tireTrailDuration);

            tireTrailBackRight.transform.parent = tempHolder.transform;
            UnityEngine.Object.Destroy(tireTrailBackRight, GameManager.Instance.tireTrailDuration);
        }
        else
        {
            // Turning on always builds fresh trails; putTrailOnTire first removes whatever is
            // still under each tire.
            tireTrailBackLeft = putTrailOnTire(tireBackLeft);
            tireTrailBackRight = putTrailOnTire(tireBackRight);
        }

        tireTrailsActivated = b;
    }

    private GameObject putTrailOnTire(GameObject go)
    {
        Tools.destroyAllChildren(go);
        var tireTrail = UnityEngine.Object.Instantiate(GameManager.Instance.tireTrailPrefab);
        // Clear drops any points recorded before parenting, and sortingOrder -100 draws the marks
        // beneath the cars.
        tireTrail.GetComponent<TrailRenderer>().Clear();
        tireTrail.GetComponent<TrailRenderer>().time = GameManager.Instance.tireTrailDuration;
        tireTrail.GetComponent<TrailRenderer>().sortingOrder = -100;
        tireTrail.transform.parent = go.transform;
        tireTrail.transform.localPosition = Vector2.zero;
        return tireTrail;
    }

    public void activateCrown(bool b = true)
    {
        crownUI.SetActive(b);
    }

    public void drawGizmos()
    {
        if (isBot) botManager.drawGizmos();
    }
}

/// <summary>
/// Picks a random shop car for bots or the player's selected car, and places it at a random point
/// within 90% of the map bounds, away from the edge.
/// </summary>
public class PlayerBuilder
{
    public static GameObject getPlayer(GameObject parent = null, bool random = false)
    {
        var shopManager = GameManager.Instance.shopManager;

        var carPref = random
            ? shopManager.carPrefabs[UnityEngine.Random.Range(0, shopManager.carPrefabs.Count)]
            : shopManager.playersCar.prefab;
        var mapBounds = GameManager.Instance.mapBounds * 0.9f;

        Vector3 pos = new Vector3(UnityEngine.Random.Range(-mapBounds, mapBounds),
            UnityEngine.Random.Range(-mapBounds, mapBounds));

        var player = UnityEngine.Object.Instantiate(carPref, pos, Quaternion.identity, parent.transform);

        return player;
    }
}

/// <summary>
/// Per-session counters for the human player; Player writes them during play, and lose hands them
/// to the save and continue managers.
/// </summary>
public class SessionStats
{
    public float timePlayed;
    public int score;
    public int bestScore;
    public int totalScore;
    public int killed;
    public int foodEaten;

    public float timeInBoost;
    public int nbOfBoost;

    public bool continued = false;

    public SessionStats()
    {
    }

    public SessionStats(float timePlayed, int score, int bestScore, int totalScore, int killed, int foodEaten,
        float timeInBoost,
        int nbOfBoost)
    {
        this.timePlayed = timePlayed;
        this.score = score;
        this.bestScore = bestScore;
        this.totalScore = totalScore;
        this.killed = killed;
        this.foodEaten = foodEaten;
        this.timeInBoost = timeInBoost;
        this.nbOfBoost = nbOfBoost;
        continued = false;
    }
}
