/*
 * Wandering bot that ignores food and players. It keeps a random direction from GetRandomDirection
 * and replaces it after a random wait between minChangeDelay and maxChangeDelay seconds.
 */
using System;
using UnityEngine;

public class PassiveBot : BotManager
{

    float currentTime = 0;
    float minChangeTime = 1;
    float maxChangeTime = 5;
    float currentDelay = 5;

    Vector3 currentDirection = Vector3.zero;
    public PassiveBot()
    {
        BotVars bv = GameManager.Instance.botVars;

        minChangeTime = bv.minChangeDelay;
        maxChangeTime = bv.maxChangeDelay;

        currentDelay = UnityEngine.Random.Range(minChangeTime, maxChangeTime);
        // Starting past the longest possible delay forces a direction to be picked on the first
        // call, instead of returning zero until the first wait ends.
        currentTime = maxChangeTime + 1;
    }

    public override Vector3 calculate ()
    {
        currentTime += Time.deltaTime;

        if (currentTime >= currentDelay)
        {
            currentTime = 0;
            currentDelay = UnityEngine.Random.Range(minChangeTime, maxChangeTime);
            currentDirection = GetRandomDirection();
        }

        return currentDirection;
    }
    public override void drawGizmos()
    {
        var pos = player.obj.transform.position;
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(pos, pos + currentDirection * 5);
    }
}
