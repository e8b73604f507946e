// Stand-in for CnControls' input manager: axes and buttons that the host sets as the player's thumb would.
using System.Collections.Generic;
using UnityEngine;

namespace CnControls
{
    public static class CnInputManager
    {
        static readonly object sync = new object();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly Dictionary<string, int> downFrames = new Dictionary<string, int>();
        static int lastFrame;

        public static float GetAxis(string axisName)
        {
            lock (sync)
            {
                Sync();
                float value;
                return axes.TryGetValue(axisName, out value) ? value : 0f;
            }
        }

        public static bool GetButtonDown(string buttonName)
        {
            lock (sync)
            {
                Sync();
                int frame;
                return downFrames.TryGetValue(buttonName, out frame) && frame == Time.frameCount;
            }
        }

        // Host hook: the axis (e.g. "Horizontal", "Vertical", -1..1) holds this value until set again.
        public static void SetAxis(string axisName, float value)
        {
            lock (sync)
            {
                Sync();
                axes[axisName] = value;
            }
        }

        // Host hook: GetButtonDown(buttonName) is true during the next frame.
        public static void PressButton(string buttonName)
        {
            lock (sync)
            {
                Sync();
                downFrames[buttonName] = Time.frameCount + 1;
            }
        }

        // A frame count that went back means Host.Reset ran: the earlier run's input is dropped.
        static void Sync()
        {
            if (Time.frameCount < lastFrame)
            {
                axes.Clear();
                downFrames.Clear();
            }
            lastFrame = Time.frameCount;
        }
    }
}
