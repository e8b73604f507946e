/*
 * Component that declares a private RoomManager field and no behaviour.
 */
using UnityEngine;

public class GizmoDrawer : MonoBehaviour {

	RoomManager rm;

}
