/*
 * Recomputes the active zone from this object's position on each trigger exit.
 */
using UnityEngine;

public class ZoneCollider : MonoBehaviour
{
    public void OnTriggerExit2D(Collider2D collision)
    {
        GameManager.Instance.zoneManager.UpdateActiveZone(transform.position);
    }
}
