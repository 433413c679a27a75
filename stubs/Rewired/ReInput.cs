// Stand-in for Rewired.ReInput (Rewired): players and controllers, ready while a Rewired InputManager that has awoken is in the scene.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        private static readonly PlayerHelper _players = new PlayerHelper();
        private static readonly ControllerHelper _controllers = new ControllerHelper();

        /// <summary>The InputManager that has awoken; Unity's null once it is destroyed.</summary>
        internal static InputManager manager;

        public static bool isReady { get { return manager != null; } }
        public static PlayerHelper players { get { return _players; } }
        public static ControllerHelper controllers { get { return _controllers; } }

        private static bool CheckReady()
        {
            if (!isReady)
            {
                Debug.LogError("Rewired is not initialized. Do you have a Rewired Input Manager in the scene and enabled?");
            }
            return isReady;
        }

        public sealed class PlayerHelper
        {
            internal PlayerHelper()
            {
            }

            /// <summary>The player with that id, the same object each time while the InputManager
            /// lives; null before Rewired is ready.</summary>
            public Player GetPlayer(int playerId)
            {
                if (!CheckReady())
                {
                    return null;
                }
                Dictionary<int, Player> players = manager.players;
                Player player;
                if (!players.TryGetValue(playerId, out player))
                {
                    player = new Player(playerId);
                    players[playerId] = player;
                }
                return player;
            }
        }

        public sealed class ControllerHelper
        {
            internal ControllerHelper()
            {
            }

            /// <summary>The controller of the last button press or axis movement: the joystick, else
            /// the keyboard (the engine's Input does not tell the keyboard from the mouse); null before
            /// any input or before Rewired is ready.</summary>
            public Controller GetLastActiveController()
            {
                if (!CheckReady() || Input.lastDeviceWasJoystick == null)
                {
                    return null;
                }
                return Input.lastDeviceWasJoystick.Value ? manager.joystick : manager.keyboard;
            }
        }
    }
}
