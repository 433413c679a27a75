using System;
using GALROREN.Singleton;
using Rewired;

namespace GALROREN.Controllers
{
    /// <summary>
    /// Knows the Rewired player and the device the player used last, and raises controllerJoystick
    /// or controllerKeyboard when that changes between a joystick and the keyboard or mouse.
    /// </summary>
    public class GALRORENControllerPC : GALRORENMonoBehaviourSingleton<GALRORENControllerPC>
    {
        public static Player player;

        public GALRORENControlSchemeType _currentController;

        public Action controllerJoystick;

        public Action controllerKeyboard;

        private void Update()
        {
            if (!GALRORENControlUtility.HasPlayer(ref player))
            {
                return;
            }
            Controller last = ReInput.controllers.GetLastActiveController();
            if (last == null)
            {
                return;
            }
            var scheme = last.type == ControllerType.Joystick ? GALRORENControlSchemeType.Joystick : GALRORENControlSchemeType.Keyboard;
            if (scheme == _currentController)
            {
                return;
            }
            _currentController = scheme;
            Action changed = scheme == GALRORENControlSchemeType.Joystick ? controllerJoystick : controllerKeyboard;
            if (changed != null)
            {
                changed();
            }
        }
    }
}
