// Stand-in for CnControls (a virtual joystick and buttons package), which no registry serves: the
// axes and buttons the player's touches would set. The host sets them from its commands.
using System.Collections.Generic;
using UnityEngine;

namespace CnControls
{
    public static class CnInputManager
    {
        static Dictionary<string, float> axes = new Dictionary<string, float>();
        static Dictionary<string, int> pressedForFrame = new Dictionary<string, int>();

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;

        /// <summary>True during the one frame after the button was pressed.</summary>
        public static bool GetButtonDown(string buttonName) => pressedForFrame.TryGetValue(buttonName, out var f) && f == Time.frameCount;

        /// <summary>Stand-in: the joystick moved (-1 to 1).</summary>
        public static void SetAxis(string axisName, float value) { axes[axisName] = Mathf.Clamp(value, -1, 1); }

        /// <summary>Stand-in: the button touched; it reads as pressed in the next frame.</summary>
        public static void PressButton(string buttonName) { pressedForFrame[buttonName] = Time.frameCount + 1; }
    }
}
