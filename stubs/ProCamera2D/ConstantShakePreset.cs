// Stand-in for ProCamera2D's constant shake preset asset (no values: nothing shakes headless).
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ConstantShakePreset : ScriptableObject
    {
    }
}
