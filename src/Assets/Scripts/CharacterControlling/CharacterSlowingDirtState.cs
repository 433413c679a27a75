/*
 * Walks the character slowly through dirt: entry lowers RunSpeed to 2 and starts the dirt walking
 * loop, and leaving sets it to 8. Act moves at a full step in the input direction, flips facing by
 * negating the x scale, and with no input pauses the track-0 animation instead of changing it.
 * Attack is the only transition this Reason requests.
 */
using Assets.Scripts.FSM;
using UnityEngine;
namespace Assets.Scripts.CharacterControlling
{
    public class CharacterSlowingDirtState : FSMState
    {
        private FSMCharacterControl _character;

        private Vector3 _inputVector;

        private float _timeSince;
        public CharacterSlowingDirtState(FSMCharacterControl character)
        {
            _character = character;
            stateID = StateID.CharacterSlowingDirt;
        }
        public override void Reason()
        {
            if (_character.WasAttackPressed)
            {
                _character.SetTransition(Transition.CharacterFight);
                _character.WasAttackPressed = false;
                return;
            }
        }
        public override void Act()
        {
            _inputVector = new Vector3(CnControls.CnInputManager.GetAxis("Horizontal"), CnControls.CnInputManager.GetAxis("Vertical"));
            if (_inputVector.x > 0f)
            {
                if (_character.Transform.lossyScale.x < 0f)
                {
                    // Negating keeps the scale magnitude while turning to face right.
                    Utils.SetGlobalScale(_character.Transform, new Vector3(-_character.Transform.lossyScale.x, _character.Transform.lossyScale.y, _character.Transform.lossyScale.z));
                }
                _character.Move(1f);
                _character.AnimationSystem.state.GetCurrent(0).timeScale = 1f;
            }
            else if (_inputVector.x < 0f)
            {
                if (_character.Transform.lossyScale.x > 0f)
                {
                    Utils.SetGlobalScale(_character.Transform, new Vector3(-_character.Transform.lossyScale.x, _character.Transform.lossyScale.y, _character.Transform.lossyScale.z));
                }
                _character.Move(-1f);
                _character.AnimationSystem.state.GetCurrent(0).timeScale = 1f;
            }
            else
            {
                // The animation freezes on its current frame with no input and resumes at normal
                // speed when the character moves.
                _character.AnimationSystem.state.GetCurrent(0).timeScale = 0f;
            }
        }
        public override void DoBeforeEntering()
        {
            // DoBeforeLeaving restores RunSpeed to 8, whatever it was before entering.
            _character.RunSpeed = 2f;
            _character.AnimationSystem.AnimationState.SetAnimation(0, "10_dirt_walking", loop: true);
            _timeSince = 0f;
        }
        public override void DoBeforeLeaving()
        {
            _character.RunSpeed = 8f;
        }
    }
}
