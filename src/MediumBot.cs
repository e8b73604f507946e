/*
 * Adds player detection to food seeking, checked in priority order on each call. It chases a
 * stored enemyTarget first, then finishes a timed runDir, then casts a ray ahead for other
 * players, and finally falls back to the same food and wander logic as EasyBot. Reaching a fake
 * food target credits the matching food score to the bot. Directions toward another player have z
 * set to 1.
 */
using UnityEngine;


public class MediumBot : BotManager
{
    float radiusDetection;
    float enemyRadiusDetection;
    float proximityDistance;

    float delayBeforeRescan;
    float timeToFillObjective;
    float currentDelay;

    Vector3 randomDir;
    Vector3 runDir;
    Vector3 target = Vector3.zero;

    float runDelay, currentRunDelay;

    public MediumBot()
    {
        proximityDistance = GameManager.Instance.botVars.proximityDistance;
        radiusDetection = GameManager.Instance.botVars.mediumRadiusDetection;
        enemyRadiusDetection = GameManager.Instance.botVars.mediumEnemyRadiusDetection;

        bigFoodScale = GameManager.Instance.foodSpawner.bigFoodScale;

        timeToFillObjective = GameManager.Instance.botVars.timeToFillObjective;
        delayBeforeRescan = GameManager.Instance.botVars.mediumDelayBetweenRescan;

        currentDelay = delayBeforeRescan;
        runDelay = GameManager.Instance.botVars.runDelay;
        currentRunDelay = runDelay;

    }
    public override Vector3 calculate()
    {
        // Once CheckSurvive has stored another player, this branch runs on every call and steers
        // at that player until its object is gone, then clears the target and falls through.
        if(enemyTarget != null)
        {
            if(enemyTarget.obj != null)
            { 
                var toEnemy = (enemyTarget.obj.transform.position - player.obj.transform.position).normalized;
                toEnemy.z = 1;
                return toEnemy;
            }
            else
            {
                resetEnemyTarget();
            }
        }

        // ir em direcao ao alvo
        if (target != Vector3.zero)
        {
            if (Vector3.Distance(player.obj.transform.position, target) <= player.renderer.bounds.size.y*proximityDistance)
            {
                // A fake target has no food object to collide with, so the score for the food kind
                // chosen in GetNewFoodTarget is added here.
                if(goingOnFakeFood)
                {
                    var fs = GameManager.Instance.foodSpawner;
                    var score = fakeFoodIsBig ? fs.bigFoodScore : fs.foodScore;
                    player.increaseScore(score);
                    goingOnFakeFood = false;
                    fakeFoodIsBig = false;
                }

                oldFoodTargets.Add(target);
                if (oldFoodTargets.Count >= oldFoodTargetsMaxCount)
                {
                    oldFoodTargets.RemoveAt(0);
                }
                target = Vector3.zero;
                currentDelay = delayBeforeRescan;
            }
        }

        // runDir is held for runDelay seconds. When it expires both timers restart, so a food
        // rescan waits a full delayBeforeRescan again.
        if (runDir != Vector3.zero)
        {
            currentRunDelay += Time.deltaTime;
            if (currentRunDelay < runDelay)
            {
                return runDir;
            }

            currentRunDelay = 0;
            currentDelay = 0;
            runDir = Vector3.zero;
        }



        if (runDir == Vector3.zero)
        {
            // A hit on another player sets both runDir and enemyTarget, so from the next call the
            // enemyTarget branch above takes precedence over runDir.
            var escape = CheckSurvive(enemyRadiusDetection);
            if (escape != Vector3.zero)
            {
                runDir = escape;
                currentDelay = 0;
                currentRunDelay = 0;
                return runDir;

            }
        }

        // From here the logic matches EasyBot: rescan when the delay has elapsed, otherwise keep
        // wandering in randomDir.
        if (target == Vector3.zero)
        {
            if (currentDelay >= delayBeforeRescan)
            {
                target = GetNewFoodTarget(radiusDetection);

                if (target != Vector3.zero)
                {
                    currentDelay = 0;
                    return (target - player.obj.transform.position).normalized;
                }

                randomDir = GetRandomDirection();
                currentDelay = 0;
            }

            currentDelay += Time.deltaTime;
            return randomDir.normalized;
        }

        currentDelay += Time.deltaTime;
        if (currentDelay >= timeToFillObjective)
        {
            oldFoodTargets.Add(target);
            if (oldFoodTargets.Count >= oldFoodTargetsMaxCount)
            {
                oldFoodTargets.RemoveAt(0);
            }

            currentDelay = 0;
            target = GetNewFoodTarget(radiusDetection);

            if (target != Vector3.zero)
            {
                return (target - player.obj.transform.position).normalized;
            }

            randomDir = GetRandomDirection();
            return randomDir.normalized;
        }
        return (target - player.obj.transform.position).normalized;
    }
    public override void drawGizmos()
    {
        var pos = player.obj.transform.position;
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(pos, radiusDetection);

        Gizmos.color = Color.green;
        // The green line's length is enemyRadiusDetection, the ray range CheckSurvive uses.
        Gizmos.DrawLine(pos, pos + Tools.angleToVector3(getCarAngle())* enemyRadiusDetection);

        if(runDir != Vector3.zero)
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawLine(pos, pos + runDir*5);
        }
        else if (target != Vector3.zero)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(pos, target);
        }

    }
}
