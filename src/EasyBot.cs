/*
 * Food-seeking bot with no player detection. It heads to a food target until within
 * proximityDistance times the renderer height, or until timeToFillObjective seconds pass, then
 * retires the target to oldFoodTargets and rescans. Between targets it wanders in a random
 * direction and rescans only every easyDelayBetweenRescan seconds. Fake targets from
 * GetNewFoodTarget are followed like real food.
 */
using UnityEngine;

public class EasyBot : BotManager
{
    float radiusDetection;
    float  proximityDistance;

    float delayBeforeRescan, timeToFillObjective;
    float currentDelay;

    Vector3 randomDir;
    Vector3 target = Vector3.zero;

    Collider2D[] colliders;
    public EasyBot()
    {
        proximityDistance = GameManager.Instance.botVars.proximityDistance;
        radiusDetection = GameManager.Instance.botVars.easyRadiusDetection;

        timeToFillObjective = GameManager.Instance.botVars.timeToFillObjective;
        delayBeforeRescan = GameManager.Instance.botVars.easyDelayBetweenRescan;

        // Starting at the full rescan delay makes the first call scan immediately.
        currentDelay = delayBeforeRescan;
        target = Vector3.zero;
        colliders = new Collider2D[5];
    }
    public override Vector3 calculate()
    {
        // ir em direcao ao alvo
        if (target != Vector3.zero)
        {
            if (Vector3.Distance(player.obj.transform.position, target) <= player.renderer.bounds.size.y * proximityDistance)
            {
                oldFoodTargets.Add(target);
                // Adding then trimming keeps the list below the limit. With a limit of 3, the
                // third entry pushes out the oldest, so two positions stay excluded.
                if (oldFoodTargets.Count >= oldFoodTargetsMaxCount)
                {
                    oldFoodTargets.RemoveAt(0);
                }
                target = Vector3.zero;
                // Setting the delay to its full value makes the next branch rescan in this same
                // call.
                currentDelay = delayBeforeRescan;
            }
        }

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
        // currentDelay also times the pursuit, having been reset to 0 when the target was found. A
        // target not reached in time is retired just like a reached one.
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

        Gizmos.color = Color.blue;
        Gizmos.DrawLine(pos, target == Vector3.zero ? pos + (randomDir * 5) : target);
    }
}
