using UnityEngine;

/// <summary>
/// Sits on a car's trail; the trail's parent object is the car that owns it.
/// </summary>
public class TrailCollider : MonoBehaviour
{
    public void OnCollisionEnter2D(Collision2D c)
    {
        var playerObj = c.gameObject;

        var player = GameManager.Instance.roomManager.getPlayerFromName(playerObj.name);
        if (player == null) return;

        // if we hit his bumper
        if (c.collider == player.bumperCollider)
        {
            var attacker =
                GameManager.Instance.roomManager.getPlayerFromName(transform.parent.name);
            if (attacker == null || attacker.isBouncing) return;
            var aPos = attacker.obj.transform.position;
            var playerPos = player.obj.transform.position;
            var midPos = aPos + (playerPos - aPos) / 2;
            UnityEngine.Object.Instantiate(GameManager.Instance.sparksPrefab, midPos, Quaternion.identity,
                GameManager.Instance.tempObjectsHolder);

            if (Tools.getDistanceInDegrees(transform.parent.rotation.eulerAngles.z,
                    player.obj.transform.rotation.eulerAngles.z) >= 90f)
            {
                player.Bounce();
                attacker.Bounce();
            }

            return;
        }

        // avoid hitting our own trail
        if (transform.parent.gameObject.name.CompareTo(playerObj.name) == 0)
            return;

        // give the attacker the kill reward if he exists
        Player loser;
        // The killer is the trail's owner, who earns the kill; loser is the car that drove into it.
        var killer = GameManager.Instance.roomManager.getPlayerFromName(transform.parent.gameObject.name);
        loser = player;
        
        if (killer != null && !killer.isBot)
        {
            killer.stats.killed++;
            KillNotifier.Instance.ShowKill(loser.name);
            iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactHeavy);
        }
        else if (killer != null && killer.isBot) killer.botManager.resetEnemyTarget();

        GameManager.Instance.roomManager.removePlayer(loser);
    }
}
