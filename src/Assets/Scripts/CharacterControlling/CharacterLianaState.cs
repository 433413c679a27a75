/*
 * Keeps the character on a vine: entry snaps it to one side of the vine's collider and turns it
 * toward the vine, Act climbs up or down at 3 units per second from vertical input, and Reason
 * decides when to let go. _canMoveUp blocks climbing once the character is above the vine's top,
 * unless the vine allows a jump there; pressing down enables climbing again. _currentlyUp and
 * _isMoving track which climb animation is playing and whether the vine sound loop is on, so each
 * switches only on change. Leaving stops the sound, restores the IK cast distances and stamps the
 * vine's LastLianaTime.
 */
using Assets.Scripts.FSM;
using UnityEngine;
namespace Assets.Scripts.CharacterControlling
{
    public class CharacterLianaState : FSMState
    {
        private FSMCharacterControl _character;
        /// <summary>
        /// Seconds since entry; the idle animation waits 0.1 s so the climb animation set on entry
        /// is not replaced at once.
        /// </summary>
        private float _timeLiana;
        /// <summary>
        /// True when the up-climb animation is the one playing.
        /// </summary>
        private bool _currentlyUp;
        private bool _canMoveUp;
        private bool _isMoving;
        public CharacterLianaState(FSMCharacterControl character)
        {
            _character = character;
            stateID = StateID.CharacterLiana;
        }
        public override void Reason()
        {
            if (_character.WasJumpPressed)
            {
                // A jump lets go; air time is zeroed and the below collision flag is set before
                // switching.
                _character.NotGroundedTime = 0f;
                _character.Controller.collisionState.below = true;
                _character.SetTransition(Transition.CharacterJump);
                return;
            }
            // Half a unit below the vine's bottom edge counts as falling off.
            if (_character.Transform.position.y < _character.LianaToHandle.BoxCollider.bounds.min.y - 0.5f)
            {
                _character.NotGroundedTime = 0f;
                _character.SetTransition(Transition.CharacterIdle);
                return;
            }
            // Above the top edge the character either jumps off, if the vine allows it, or stops
            // climbing further.
            if (_character.Transform.position.y > _character.LianaToHandle.BoxCollider.bounds.max.y)
            {
                if (_character.LianaToHandle.JumpOnTop)
                {
                    _character.NotGroundedTime = 0f;
                    _character.Controller.collisionState.below = true;
                    _character.SetTransition(Transition.CharacterJump);
                }
                else
                {
                    _canMoveUp = false;
                }
            }
            // More than 2 units from the vine sideways lets go.
            if (Mathf.Abs(_character.Transform.position.x - _character.LianaToHandle.Transform.position.x) > 2f)
            {
                _character.SetTransition(Transition.CharacterIdle);
            }
        }
        public override void Act()
        {
            _timeLiana += Time.deltaTime;
            Vector3 input = new Vector3(CnControls.CnInputManager.GetAxis("Horizontal"), CnControls.CnInputManager.GetAxis("Vertical"));
            // A ±0.05 dead zone on the vertical axis separates climbing from idling.
            if (input.y < -0.05f)
            {
                // Moving down always allows climbing up again.
                _canMoveUp = true;
                _character.Transform.Translate(Vector3.down * 3f * Time.deltaTime, Space.World);
                // The animation switches only on a change of direction or after idle, and the
                // sound loop starts if it was stopped.
                if (_currentlyUp || _character.AnimationSystem.AnimationName.Contains("12"))
                {
                    _currentlyUp = false;
                    _character.AnimationSystem.AnimationState.SetAnimation(0, "13_liana_moving_down", loop: true);
                    if (!_isMoving)
                    {
                        _character.SoundLoopEvent.Invoke(_character.LianaToHandle.SoundName, true);
                        _isMoving = true;
                    }
                }
            }
            else if (input.y > 0.05f)
            {
                // Up input does nothing while climbing up is blocked at the top.
                if (!_canMoveUp)
                {
                    return;
                }
                _character.Transform.Translate(Vector3.up * 3f * Time.deltaTime, Space.World);
                if (!_currentlyUp || _character.AnimationSystem.AnimationName.Contains("12"))
                {
                    _currentlyUp = true;
                    _character.AnimationSystem.AnimationState.SetAnimation(0, "13_liana_moving_up", loop: true);
                    if (!_isMoving)
                    {
                        _character.SoundLoopEvent.Invoke(_character.LianaToHandle.SoundName, true);
                        _isMoving = true;
                    }
                }
            }
            else if (_timeLiana > 0.1f && !_character.AnimationSystem.AnimationName.Contains("12"))
            {
                _character.AnimationSystem.AnimationState.SetAnimation(0, "12_liana_idle", loop: true);
                if (_isMoving)
                {
                    _character.SoundLoopEvent.Invoke(_character.LianaToHandle.SoundName, false);
                    _isMoving = false;
                }
            }
        }
        public override void DoBeforeEntering()
        {
            _canMoveUp = true;
            _currentlyUp = true;
            _timeLiana = 0f;
            // Zero IK cast distance while hanging; 0.6 is restored on leaving.
            _character.LeftLegIkConstraint.castDistance = 0f;
            _character.LeftFootIkConstraint.castDistance = 0f;
            _character.RightLegIkConstraint.castDistance = 0f;
            _character.RightFootIkConstraint.castDistance = 0f;
            // Entry starts the sound and the up-climb animation, so _isMoving starts true.
            _character.SoundLoopEvent.Invoke(_character.LianaToHandle.SoundName, true);
            _isMoving = true;
            _character.AnimationSystem.AnimationState.SetAnimation(0, "13_liana_moving_up", loop: true);
            // Faces the vine: scale +1 when the vine is to the right, -1 when it is to the left.
            if (_character.LianaToHandle.Transform.position.x > _character.Transform.position.x && _character.Transform.lossyScale.x < 0f)
            {
                Utils.SetGlobalScale(_character.Transform, new Vector3(1f, 1f, 1f));
            }
            if (_character.LianaToHandle.Transform.position.x < _character.Transform.position.x && _character.Transform.lossyScale.x > 0f)
            {
                Utils.SetGlobalScale(_character.Transform, new Vector3(-1f, 1f, 1f));
            }
            // Snaps x to the vine collider's center plus half its width, toward the right when
            // IsLeft and toward the left otherwise. For example, vine x 10, offset 0 and width 1
            // give 10.5 when IsLeft and 9.5 otherwise; y and z are kept.
            _character.Transform.position = new Vector3(_character.LianaToHandle.Transform.position.x + _character.LianaToHandle.BoxCollider.offset.x + (_character.LianaToHandle.IsLeft ? (_character.LianaToHandle.BoxCollider.size.x / 2f) : (-_character.LianaToHandle.BoxCollider.size.x / 2f)), _character.Transform.position.y, _character.Transform.position.z);
        }
        public override void DoBeforeLeaving()
        {
            _character.SoundLoopEvent.Invoke(_character.LianaToHandle.SoundName, false);
            _character.LeftLegIkConstraint.castDistance = 0.6f;
            _character.LeftFootIkConstraint.castDistance = 0.6f;
            _character.RightLegIkConstraint.castDistance = 0.6f;
            _character.RightFootIkConstraint.castDistance = 0.6f;
            // Records when the vine was let go.
            _character.LianaToHandle.LastLianaTime = Time.time;
        }
    }
}
