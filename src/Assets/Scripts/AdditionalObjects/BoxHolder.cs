using Assets.Scripts.CharacterControlling;
using Assets.Scripts.FSM;
using CnControls;
using UnityEngine;

namespace Assets.Scripts.AdditionalObjects
{
    /// <summary>
    /// A crate the player pushes and pulls. Its trigger starts the crate state when the grounded
    /// player walks into it; the crate then moves by the player's boxed moves until Exit lets go.
    /// </summary>
    public class BoxHolder : MonoBehaviour
    {
        public BoxCollider2D HardCollider;

        [HideInInspector]
        public Transform Transform;

        private FSMCharacterControl _character;

        private void Awake()
        {
            Transform = transform;
        }

        private void OnTriggerStay2D(Collider2D other)
        {
            FSMCharacterControl character = FSMCharacterControl.Instance;
            if (_character != null || !other.CompareTag("Player") || character == null || !character.Controller.isGrounded)
            {
                return;
            }
            float input = CnInputManager.GetAxis("Horizontal");
            bool towardCrate = input != 0 && Mathf.Sign(input) == Mathf.Sign(Transform.position.x - character.Transform.position.x);
            if (!towardCrate || character.Fsm.CurrentState.GetOutputState(Transition.CharacterBoxHandle) == StateID.None)
            {
                return;
            }
            _character = character;
            character.BoxToMove = this;
            character.OnBoxedMoveDelegate += Move;
            character.SetTransition(Transition.CharacterBoxHandle);
        }

        /// <summary>
        /// Moves the crate with the player: delta is the player's normalized move, so the crate keeps
        /// pace with the player's speed.
        /// </summary>
        private void Move(float delta)
        {
            Transform.position += Vector3.right * delta * _character.RunSpeed * Time.deltaTime;
        }

        public void Exit()
        {
            if (_character == null)
            {
                return;
            }
            _character.OnBoxedMoveDelegate -= Move;
            _character.BoxToMove = null;
            _character = null;
        }
    }
}
