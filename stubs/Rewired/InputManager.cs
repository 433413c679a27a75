// Stand-in for Rewired.InputManager (Rewired): the component the host puts in a scene, as Rewired's prefab is; Rewired is ready from its Awake until it is destroyed.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class InputManager : MonoBehaviour
    {
        /// <summary>Keeps the manager, and Rewired, through scene loads (the prefab's default).</summary>
        public bool dontDestroyOnLoad = true;

        internal readonly Dictionary<int, Player> players = new Dictionary<int, Player>();
        internal readonly Controller keyboard = new Controller(ControllerType.Keyboard, "Keyboard");
        internal readonly Controller joystick = new Controller(ControllerType.Joystick, "Joystick");

        private void Awake()
        {
            // Only the first manager counts; another one removes itself.
            if (ReInput.manager != null && ReInput.manager != this)
            {
                Destroy(gameObject);
                return;
            }
            ReInput.manager = this;
            if (dontDestroyOnLoad)
            {
                DontDestroyOnLoad(gameObject);
            }
        }
    }
}
