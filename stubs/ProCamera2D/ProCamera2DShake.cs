// Stand-in for ProCamera2D's shake extension (headless: nothing draws, so a shake only records its preset).
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2DShake : MonoBehaviour
    {
        ConstantShakePreset constantShake;

        // The component on the main camera's object.
        public static ProCamera2DShake Instance
        {
            get
            {
                Camera camera = Camera.main;
                return camera == null ? null : camera.GetComponent<ProCamera2DShake>();
            }
        }

        public void ConstantShake(ConstantShakePreset preset)
        {
            constantShake = preset;
        }

        public void StopConstantShaking(float duration = 0.3f)
        {
            constantShake = null;
        }
    }
}
