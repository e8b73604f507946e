// Stand-in for CnControls' on-screen joystick (the host sets its axes through CnInputManager).
using UnityEngine;

namespace CnControls
{
    public class SensitiveJoystick : MonoBehaviour
    {
        public bool HideOnRelease;
    }
}
