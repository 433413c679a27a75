using Assets.Scripts.CharacterControlling;
using Assets.Scripts.FSM;
using UnityEngine;

namespace Assets.Scripts.AdditionalObjects
{
    /// <summary>
    /// Mud: while the player is in its trigger the player walks in the slowing dirt state, and the
    /// dirt stuck to the foot is stretched up to the leg on each step.
    /// </summary>
    public class SlowingDirtBuilder : MonoBehaviour
    {
        /// <summary>
        /// The dirt drawn between foot and leg; its height is 1 unit at scale 1.
        /// </summary>
        public Transform Dirt;

        private void OnTriggerStay2D(Collider2D other)
        {
            FSMCharacterControl character = FSMCharacterControl.Instance;
            if (!other.CompareTag("Player") || character == null || character.Fsm.CurrentStateID == StateID.CharacterSlowingDirt
                || !character.Controller.isGrounded || character.Fsm.CurrentState.GetOutputState(Transition.CharacterSlowingDirt) == StateID.None)
            {
                return;
            }
            character.DirtBuilder = this;
            character.SetTransition(Transition.CharacterSlowingDirt);
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            FSMCharacterControl character = FSMCharacterControl.Instance;
            if (!other.CompareTag("Player") || character == null || character.DirtBuilder != this)
            {
                return;
            }
            character.DirtBuilder = null;
            if (character.Fsm.CurrentStateID == StateID.CharacterSlowingDirt)
            {
                character.SetTransition(Transition.CharacterIdle);
            }
        }

        /// <summary>
        /// Places the dirt at the foot and stretches it to the leg.
        /// </summary>
        public void SetDirtTo(Transform foot, Transform leg)
        {
            Vector3 fromFoot = leg.position - foot.position;
            Dirt.position = foot.position + fromFoot / 2f;
            Dirt.rotation = Quaternion.FromToRotation(Vector3.up, new Vector3(fromFoot.x, fromFoot.y, 0f));
            Dirt.localScale = new Vector3(Dirt.localScale.x, fromFoot.magnitude, Dirt.localScale.z);
        }
    }
}
