// Stand-in for UnityEngine.Input (Unity engine): keys, named axes and named buttons whose state the
// host sets; a press reads as "down" in the one frame its state changed. Each press remembers
// whether it came from a joystick, so input layers can tell the device last used.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
        JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Vector3 rotationRate { get; set; }
    }

    public static class Input
    {
        private static readonly Dictionary<string, float> _hostAxes = new Dictionary<string, float>();
        private static readonly HashSet<string> _hostButtons = new HashSet<string>();
        private static readonly HashSet<KeyCode> _hostKeys = new HashSet<KeyCode>();
        private static readonly HashSet<string> _joystickInputs = new HashSet<string>();
        private static Dictionary<string, float> _axes = new Dictionary<string, float>();
        private static HashSet<string> _buttons = new HashSet<string>();
        private static HashSet<string> _lastButtons = new HashSet<string>();
        private static HashSet<KeyCode> _keys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _lastKeys = new HashSet<KeyCode>();
        private static readonly Gyroscope _gyro = new Gyroscope();

        /// <summary>True when the input pressed or moved last came from a joystick, false when from the
        /// keyboard or mouse, null before any input.</summary>
        internal static bool? lastDeviceWasJoystick { get; private set; }

        // Host side: the state the next frames see.
        public static void SetAxis(string axisName, float value, bool joystick = false)
        {
            _hostAxes[axisName] = value;
            MarkDevice("axis:" + axisName, joystick);
        }

        public static void SetButton(string buttonName, bool pressed, bool joystick = false)
        {
            if (pressed)
            {
                _hostButtons.Add(buttonName);
            }
            else
            {
                _hostButtons.Remove(buttonName);
            }
            MarkDevice("button:" + buttonName, joystick);
        }

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed)
            {
                _hostKeys.Add(key);
            }
            else
            {
                _hostKeys.Remove(key);
            }
        }

        public static void ReleaseAll()
        {
            _hostAxes.Clear();
            _hostButtons.Clear();
            _hostKeys.Clear();
        }

        private static void MarkDevice(string input, bool joystick)
        {
            if (joystick)
            {
                _joystickInputs.Add(input);
            }
            else
            {
                _joystickInputs.Remove(input);
            }
        }

        internal static void BeginFrame()
        {
            _lastButtons = _buttons;
            _lastKeys = _keys;
            Dictionary<string, float> lastAxes = _axes;
            _buttons = new HashSet<string>(_hostButtons);
            _keys = new HashSet<KeyCode>(_hostKeys);
            _axes = new Dictionary<string, float>(_hostAxes);
            foreach (string b in _buttons.Where(b => !_lastButtons.Contains(b)))
            {
                lastDeviceWasJoystick = _joystickInputs.Contains("button:" + b);
            }
            foreach (var axis in _axes.Where(a => a.Value != 0 && !(lastAxes.TryGetValue(a.Key, out float old) && old != 0)))
            {
                lastDeviceWasJoystick = _joystickInputs.Contains("axis:" + axis.Key);
            }
            foreach (KeyCode k in _keys.Where(k => !_lastKeys.Contains(k)))
            {
                lastDeviceWasJoystick = k >= KeyCode.JoystickButton0;
            }
        }

        internal static void Reset()
        {
            ReleaseAll();
            _joystickInputs.Clear();
            _axes.Clear();
            _buttons.Clear();
            _lastButtons.Clear();
            _keys.Clear();
            _lastKeys.Clear();
            lastDeviceWasJoystick = null;
        }

        /// <summary>
        /// The value set by the host is returned as it is, with no smoothing, and an axis never set
        /// reads as 0. Unity smooths keyboard axes by sensitivity and gravity, and it throws for an
        /// axis that is not set up in the input settings.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float value;
            return _axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        /// <summary>
        /// A button name never set simply reads as false here, while Unity throws for a button that
        /// is not set up in the input settings.
        /// </summary>
        public static bool GetButtonDown(string buttonName) { return _buttons.Contains(buttonName) && !_lastButtons.Contains(buttonName); }
        public static bool GetKey(KeyCode key) { return _keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return _keys.Contains(key) && !_lastKeys.Contains(key); }

        /// <summary>Any button or key that went down this frame.</summary>
        internal static bool anyPressThisFrame
        {
            get { return _buttons.Any(b => !_lastButtons.Contains(b)) || _keys.Any(k => !_lastKeys.Contains(k)); }
        }

        public static Gyroscope gyro { get { return _gyro; } }
    }
}
