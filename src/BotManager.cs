/*
 * Base of the bot steering code. getRandomBot picks a difficulty and subclass, and the subclass's
 * calculate is then called to get a direction for its Player using the shared helpers here.
 * GetNewFoodTarget scans a circle for food, prefers big pieces and skips positions held in
 * oldFoodTargets. When nothing is in range, it invents a nearby fake target and records that in
 * goingOnFakeFood and fakeFoodIsBig. CheckSurvive and FireRayCast cast a ray along the car's
 * heading and store another player they hit as enemyTarget. Settings are read from
 * GameManager.Instance at construction, so it must exist first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum BotLevel { Passive, Easy, Medium, Hard }

public class BotManager
{
    protected enum RayCastHitLayer { None = 0, Player = 1, Bumper = 2 };

    public Player player;
    public BotLevel level;

    int trailLayer = LayerMask.NameToLayer("Trail");
    int playerLayer = LayerMask.NameToLayer("Player");
    protected Player enemyTarget;

    /// <summary>
    /// Recent targets the subclasses have reached or given up on. GetNewFoodTarget ignores food at
    /// these exact positions.
    /// </summary>
    protected List<Vector3> oldFoodTargets;
    protected int oldFoodTargetsMaxCount = 3;

    /// <summary>
    /// Fraction of GameManager.mapBounds within which GetRandomDirection still lets the bot head
    /// outward.
    /// </summary>
    protected float boundsLimitPercentage = 0.9f;

    protected float bigFoodScale;
    protected Collider2D[] foodColliders;
    protected bool goingOnFakeFood;
    protected bool fakeFoodIsBig;

    protected float rayCastAngleStep;

    public BotManager()
    {
        var fs = GameManager.Instance.foodSpawner;
        bigFoodScale = fs.bigFoodScale;

        rayCastAngleStep = GameManager.Instance.botVars.rayCastStepAngle;

        foodColliders = new Collider2D[5];
        oldFoodTargets = new List<Vector3>();
    }

    /// <summary>
    /// Rolls once in [0,1]: below passiveBotsChance gives Passive, above 1 - hardBotsChance gives
    /// Medium, and anything else Easy. With passive 0.2 and hard 0.1, a roll of 0.95 gives Medium
    /// and 0.5 gives Easy.
    /// </summary>
    public static BotManager getRandomBot(Player p)
    {
        BotLevel lvl = BotLevel.Easy;
        BotVars bv = GameManager.Instance.botVars;
        float passiveChance = bv.passiveBotsChance;
        float hardChance = bv.hardBotsChance;
        float res = UnityEngine.Random.Range(0.0f, 1.0f);
        if (res < passiveChance)
        {
            lvl = BotLevel.Passive;
        }
        else if (res > (1.0f - hardChance))
        {
            lvl = BotLevel.Medium;
        }

        var randomBot = BotManager.getBot(lvl, p);
        return randomBot;
    }
    /// <summary>
    /// Hard and Medium both build a MediumBot and differ only in the stored level. Any other value,
    /// Passive included, builds a PassiveBot.
    /// </summary>
    public static BotManager getBot(BotLevel level, Player p)
    {
        BotManager bot;
        switch (level)
        {
            case BotLevel.Hard:
                bot = new MediumBot();
                break;
            case BotLevel.Medium:
                bot = new MediumBot();
                break;
            case BotLevel.Easy:
                bot = new EasyBot();
                break;
            default:
                bot = new PassiveBot();
                break;
        }
        bot.level = level;
        bot.player = p;
        return bot;
    }

    public virtual Vector3 calculate() { return Vector3.zero; }

    public virtual void avoidDeath(Player p) { }

    public virtual void drawGizmos() { }

    public void resetEnemyTarget()
    {
        enemyTarget = null;
    }

    protected Vector3 GetRandomDirection()
    {
        var bounds = GameManager.Instance.mapBounds * boundsLimitPercentage;

        var playerPosition = player.obj.transform.position;
        // At or past the inner bound on an axis, the outward half of that axis is dropped from the
        // range. With mapBounds 100 the bound is 90, so at x = 95 xDir is drawn from [-1, 0] and
        // the bot turns back inward.
        float goXMax = playerPosition.x >= bounds ? 0 : 1;
        float goXMin = playerPosition.x <= -bounds ? 0 : -1;
        float goYMax = playerPosition.y >= bounds ? 0 : 1;
        float goYMin = playerPosition.y <= -bounds ? 0 : -1;

        var xDir = UnityEngine.Random.Range(goXMin, goXMax);
        var yDir = UnityEngine.Random.Range(goYMin, goYMax);
        // The result is a unit vector unless both draws are zero, in which case it is
        // Vector3.zero.
        var dir = new Vector3(xDir, yDir, 0).normalized;
        return dir;
    }
    protected Vector3 GetNewFoodTarget(float radiusDetection)
    {
        // At most foodColliders.Length (5) colliders are collected per scan.
        int res = Physics2D.OverlapCircleNonAlloc(
            player.obj.transform.position,
            radiusDetection,
            foodColliders,
            1 << LayerMask.NameToLayer("Food"));
        // With no food in range the bot aims at a made-up point 0.5 to 1.5 radii away. Medium and
        // Hard bots always count it as big food; others roll against the spawner's bigFoodChance.
        if (res == 0)
        {
            var rndPos = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-1.0f, 1.0f)).normalized;
            float rndDistance = UnityEngine.Random.Range(radiusDetection * 0.5f, radiusDetection * 1.5f);

            Vector3 fakeTarget = player.obj.transform.position + (rndPos * rndDistance);
            goingOnFakeFood = true;
            fakeFoodIsBig = (level == BotLevel.Medium || level == BotLevel.Hard ||
                UnityEngine.Random.Range(0.0f, 1.0f) < GameManager.Instance.foodSpawner.bigFoodChance);
            return fakeTarget;
        }

        float shorter = 9999999f;

        // noFood is a sentinel far outside the search. If it survives the loop because every hit
        // was a recent target, the method returns Vector3.zero, which callers read as having no
        // target.
        var noFood = new Vector3(999, 999, 0);
        var target = noFood;
        bool isBigSelected = false;

        var playerPosition = player.obj.transform.position;

        for (int i = 0; i < res; i++)
        {
            if (foodColliders[i] == null)
                continue;

            var pos = foodColliders[i].transform.position;
            // se for alvo que nao queremos novamente, passamos para o proximo
            if (oldFoodTargets.Contains(pos))
                continue;


            // Big food is recognised by an x scale equal to bigFoodScale. The first big piece
            // found replaces any small choice regardless of distance, and after that only a nearer
            // big piece replaces it and small food is skipped. Before any big piece, the nearest
            // small piece is kept.
            bool isBiggerFood = foodColliders[i].gameObject.transform.localScale.x == bigFoodScale;
            if (isBiggerFood)
            {
                if (!isBigSelected)
                {
                    isBigSelected = true;
                    target = pos;
                    shorter = Vector3.Distance(playerPosition, pos);
                }
                else
                {
                    var dist = Vector3.Distance(playerPosition, pos);
                    if (dist < shorter)
                    {
                        shorter = dist;
                        target = pos;
                    }
                }
            }
            else
            {
                if (isBigSelected)
                {
                    // como estamos indo em direcao de um da comida grande, nao precisamos fazer nada
                    continue;
                }

                var dist = Vector3.Distance(playerPosition, pos);
                if (dist < shorter)
                {
                    shorter = dist;
                    target = pos;
                }

            }
        }

        if (target.x == 999f)
        {
            target = Vector3.zero;
        }
        return target;
    }


    /// <summary>
    /// Only a hit on another player counts. The result points at that player with z forced to 1
    /// after normalising, and enemyTarget is looked up by the hit object's name. A trail hit or no
    /// hit returns Vector3.zero.
    /// </summary>
    public Vector3 CheckSurvive(float radius)
    {
        float angle = getCarAngle();
        GameObject hitObj;
        var res = FireRayCast(radius, angle, out hitObj);
        if (res == RayCastHitLayer.None)
            return Vector3.zero;

        if (res == RayCastHitLayer.Player)
        {
            var dirToEnemy = (hitObj.transform.position - player.obj.transform.position).normalized;
            dirToEnemy.z = 1;

            enemyTarget = GameManager.Instance.roomManager.getPlayerFromName(hitObj.name);
            return dirToEnemy;
        }
        return Vector3.zero;
    }

    protected float getCarAngle()
    {
        return player.obj.transform.rotation.eulerAngles.z;
    }
    protected RayCastHitLayer FireRayCast(float radius, float angle, out GameObject go)
    {
        var dirAngle = getDirectionFromAngle(angle);
        int mask = 1 << trailLayer;
        int maskPlayer = 1 << playerLayer;

        var rc = Physics2D.Raycast(
            player.raycastStartingPosition.position,
            dirAngle,
            radius,
            mask | maskPlayer);

        if (rc.collider != null)
        {
            // A trail's owner is its parent object. Comparing that name with the bot's own object
            // name lets the ray ignore the bot's own body and trail.
            string colliderName = rc.collider.gameObject.layer == trailLayer ?
                rc.collider.gameObject.transform.parent.gameObject.name :
                rc.collider.gameObject.name;

            if (rc.collider != null && colliderName != player.obj.name)
            {
                go = rc.collider.gameObject;
                var lay = go.layer;
                return lay == trailLayer ? RayCastHitLayer.Bumper : RayCastHitLayer.Player;
            }
        }
        go = null;
        return RayCastHitLayer.None;
    }

    /// <summary>
    /// Heading 0 is straight up: angle 0 gives (0, 1), and angle 90 gives (-1, 0).
    /// </summary>
    protected Vector3 getDirectionFromAngle(float angle)
    {
        float rad = (angle + 90) * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(rad), Mathf.Sin(rad)).normalized;
    }

}
