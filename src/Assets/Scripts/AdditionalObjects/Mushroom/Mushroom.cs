using Assets.Scripts.CharacterControlling;
using Assets.Scripts.FSM;
using UnityEngine;

namespace Assets.Scripts.AdditionalObjects.Mushroom
{
    /// <summary>
    /// A bouncy mushroom: the player landing on it is launched along its tilt, harder the greater
    /// its Strength (0 to 1).
    /// </summary>
    public class Mushroom : MonoBehaviour
    {
        [Range(0f, 1f)]
        public float Strength;

        [HideInInspector]
        public Transform Transform;

        private void Awake()
        {
            Transform = transform;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            FSMCharacterControl character = FSMCharacterControl.Instance;
            if (!other.CompareTag("Player") || character == null || character.Velocity.y > 0f
                || character.Fsm.CurrentState.GetOutputState(Transition.CharacterMushroom) == StateID.None)
            {
                return;
            }
            character.MushroomToHandle = this;
            character.SetTransition(Transition.CharacterMushroom);
        }
    }
}
