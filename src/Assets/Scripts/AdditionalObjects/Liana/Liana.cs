using Assets.Scripts.CharacterControlling;
using Assets.Scripts.FSM;
using UnityEngine;

namespace Assets.Scripts.AdditionalObjects.Liana
{
    /// <summary>
    /// A vine: the player who touches it grabs it (the vine state), unless the player let go of it
    /// less than RegrabDelay seconds ago.
    /// </summary>
    public class Liana : MonoBehaviour
    {
        public BoxCollider2D BoxCollider;

        /// <summary>
        /// Which side of the vine the player hangs on.
        /// </summary>
        public bool IsLeft;

        /// <summary>
        /// Whether climbing over the top jumps off the vine.
        /// </summary>
        public bool JumpOnTop;

        public string SoundName = "Liana";

        public float RegrabDelay = 0.5f;

        [HideInInspector]
        public float LastLianaTime = float.MinValue;

        [HideInInspector]
        public Transform Transform;

        private void Awake()
        {
            Transform = transform;
            if (BoxCollider == null)
            {
                BoxCollider = GetComponent<BoxCollider2D>();
            }
        }

        private void OnTriggerStay2D(Collider2D other)
        {
            FSMCharacterControl character = FSMCharacterControl.Instance;
            if (!other.CompareTag("Player") || character == null || Time.time - LastLianaTime < RegrabDelay
                || character.Fsm.CurrentStateID == StateID.CharacterLiana
                || character.Fsm.CurrentState.GetOutputState(Transition.CharacterLiana) == StateID.None)
            {
                return;
            }
            character.LianaToHandle = this;
            character.SetTransition(Transition.CharacterLiana);
        }
    }
}
