// Stand-in for CnControls.CnInputManager (CN Controls): with no on-screen controls, reads the engine's Input by axis and button name, as CN Controls falls back to it.
using UnityEngine;

namespace CnControls
{
    public class CnInputManager
    {
        private CnInputManager()
        {
        }

        public static float GetAxis(string axisName)
        {
            return Input.GetAxis(axisName);
        }

        public static bool GetButtonDown(string buttonName)
        {
            return Input.GetButtonDown(buttonName);
        }
    }
}
