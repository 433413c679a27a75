// Stand-in for Rewired.Player (Rewired): one player's input, read from the engine's Input.
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        internal Player(int id)
        {
            this.id = id;
        }

        public int id { get; private set; }

        /// <summary>True in the frame a button or key went down.</summary>
        public bool GetAnyButtonDown()
        {
            return Input.anyPressThisFrame;
        }
    }
}
