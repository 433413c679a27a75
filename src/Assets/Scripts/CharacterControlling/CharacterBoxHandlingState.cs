/*
 * Drives the character while it is attached to a pushable box: each frame Reason picks a way out
 * and Act moves the box and the character together from horizontal input. Act hands a signed
 * half-unit step to the box through OnBoxedMoveDelegate. It moves the character only when the
 * box's x actually changed, so a blocked box also holds the character back. The facing captured in
 * scale on entry decides whether a step plays the push or the pull loop, and _isMoving makes sure
 * the looping sounds are started or stopped only once. DoBeforeEntering and DoBeforeLeaving
 * shorten and then restore the foot IK cast distance, and leaving releases the box.
 */
using Assets.Scripts.FSM;
using UnityEngine;
namespace Assets.Scripts.CharacterControlling
{
    public class CharacterBoxHandlingState : FSMState
    {
        private FSMCharacterControl _character;
        private Transform _boxTransform;
        private BoxCollider2D _boxCollider;
        private float _input;
        /// <summary>
        /// Seconds without horizontal input; any input resets it, and Reason returns to idle once
        /// it passes 0.5.
        /// </summary>
        private float _stayTime;
        /// <summary>
        /// True while the push or pull sound loops are playing, so start and stop events go out
        /// once per change.
        /// </summary>
        private bool _isMoving;
        /// <summary>
        /// Horizontal lossy scale on entry; its sign is the facing used to tell pushing (step of
        /// the same sign) from pulling.
        /// </summary>
        private float scale;
        public CharacterBoxHandlingState(FSMCharacterControl character)
        {
            _character = character;
            stateID = StateID.CharacterBoxHandle;
        }
        public override void Reason()
        {
            // Jumping or losing the ground takes priority over every other exit.
            if (_character.WasJumpPressed || !_character.Controller.isGrounded)
            {
                _character.SetTransition(Transition.CharacterJump);
            }
            else if (_stayTime > 0.5f || _character.BoxToMove.transform.position.y < _character.Transform.position.y - 0.5f)
            {
                _character.SetTransition(Transition.CharacterIdle);
            }
            else if (_character.BoxToMove.transform.position.x > _character.Transform.position.x + 2f)
            {
                _character.SetTransition(Transition.CharacterIdle);
            }
            else if (_character.BoxToMove.transform.position.x < _character.Transform.position.x - 2f)
            {
                _character.SetTransition(Transition.CharacterIdle);
            }
        }
        public override void Act()
        {
            _input = CnControls.CnInputManager.GetAxis("Horizontal");
            float step = 0f;
            if (_input != 0f)
            {
                // Any nonzero input becomes a step of exactly ±0.5 whatever the stick magnitude;
                // for example, input 0.2 gives 0.5 and -0.9 gives -0.5.
                step = Mathf.Sign(_input) / 2f;
                _stayTime = 0f;
            }
            else
            {
                _stayTime += Time.deltaTime;
                // With no input, a box animation is frozen on its frame rather than switched;
                // timeScale goes back to 1 once a step is taken.
                if (_character.AnimationSystem.AnimationName.Contains("box"))
                {
                    _character.AnimationSystem.timeScale = 0f;
                }
                if (_isMoving)
                {
                    _isMoving = false;
                    _character.SoundLoopEvent.Invoke("Pushing", false);
                    _character.SoundLoopEvent.Invoke(GetBoxPushingNameSound(), false);
                }
                return;
            }
            // Moving against the facing direction (pulling) is refused when platform geometry lies
            // within 1 unit behind the character.
            if (Mathf.Sign(_character.Transform.lossyScale.x) != Mathf.Sign(_input) && Physics2D.Raycast(_character.Transform.position, Vector2.left * Mathf.Sign(_character.Transform.lossyScale.x), 1f, _character.Controller.platformMask))
            {
                return;
            }
            // Bit mask for the Map layer only, used by both box-edge probes.
            LayerMask layerMask = 1 << LayerMask.NameToLayer("Map");
            // When pushing right with the box on the right, a 0.01-unit probe from the box's
            // leading bottom edge stops the move if map geometry is directly ahead. The edge is
            // the scaled collider width divided by 1.9 rather than 2, which puts it slightly past
            // the edge, plus the collider offset.
            if (_input > 0f && _character.BoxToMove.Transform.position.x > _character.Transform.position.x && Physics2D.Raycast(new Vector2(_character.BoxToMove.Transform.position.x, _character.BoxToMove.HardCollider.bounds.min.y) + Vector2.right * _character.BoxToMove.HardCollider.size.x * _character.BoxToMove.Transform.lossyScale.x / 1.9f + _character.BoxToMove.HardCollider.offset.x * Vector2.right, Vector2.right, 0.01f, layerMask))
            {
                return;
            }
            // Mirror of the previous probe, for pushing left with the box on the left.
            if (_input < 0f && _character.BoxToMove.Transform.position.x < _character.Transform.position.x && Physics2D.Raycast(new Vector2(_character.BoxToMove.Transform.position.x, _character.BoxToMove.HardCollider.bounds.min.y) + Vector2.left * _character.BoxToMove.HardCollider.size.x * _character.BoxToMove.Transform.lossyScale.x / 1.9f + _character.BoxToMove.HardCollider.offset.x * Vector2.right, Vector2.left, 0.01f, layerMask))
            {
                return;
            }
            // Box x before the move; it is compared afterwards to learn whether the delegate
            // actually moved the box.
            float x = _character.BoxToMove.Transform.position.x;
            if (_character.OnBoxedMoveDelegate != null)
            {
                _character.OnBoxedMoveDelegate(step);
            }
            if (_character.BoxToMove != null)
            {
                // The character follows only when the box moved, so it does not walk away from a
                // box that could not move.
                if (x != _character.BoxToMove.Transform.position.x)
                {
                    _character.Move(step);
                }
                if (step != 0f)
                {
                    // A step matching the entry facing plays the push loop. The loop is restarted
                    // only if a non-push animation is playing or the current one was frozen.
                    if (Mathf.Sign(scale) == Mathf.Sign(step) && (!_character.AnimationSystem.AnimationName.Contains("14") || _character.AnimationSystem.timeScale == 0f))
                    {
                        _character.AnimationSystem.AnimationState.SetAnimation(0, "14_box_push", loop: true);
                        if (!_isMoving)
                        {
                            _isMoving = true;
                            _character.SoundLoopEvent.Invoke("Pushing", true);
                            _character.SoundLoopEvent.Invoke(GetBoxPushingNameSound(), true);
                        }
                    }
                    else if (Mathf.Sign(scale) != Mathf.Sign(step) && (!_character.AnimationSystem.AnimationName.Contains("15") || _character.AnimationSystem.timeScale == 0f))
                    {
                        _character.AnimationSystem.AnimationState.SetAnimation(0, "15_box_pull", loop: true);
                        if (!_isMoving)
                        {
                            _isMoving = true;
                            _character.SoundLoopEvent.Invoke("Pushing", true);
                            _character.SoundLoopEvent.Invoke(GetBoxPushingNameSound(), true);
                        }
                    }
                    // Unfreezes an animation that was frozen during an idle frame.
                    _character.AnimationSystem.timeScale = 1f;
                }
            }
        }
        public override void DoBeforeEntering()
        {
            _isMoving = false;
            // Shorter IK cast distance while handling the box; DoBeforeLeaving restores 0.6.
            _character.LeftLegIkConstraint.castDistance = 0.2f;
            _character.LeftFootIkConstraint.castDistance = 0.2f;
            _character.RightLegIkConstraint.castDistance = 0.2f;
            _character.RightFootIkConstraint.castDistance = 0.2f;
            _stayTime = 0f;
            scale = _character.Transform.lossyScale.x;
        }
        public override void DoBeforeLeaving()
        {
            // Both loops are stopped unconditionally, since the state may be left mid-push.
            _character.SoundLoopEvent.Invoke("Pushing", false);
            _character.SoundLoopEvent.Invoke(GetBoxPushingNameSound(), false);
            _character.AnimationSystem.timeScale = 1f;
            _character.LeftLegIkConstraint.castDistance = 0.6f;
            _character.LeftFootIkConstraint.castDistance = 0.6f;
            _character.RightLegIkConstraint.castDistance = 0.6f;
            _character.RightFootIkConstraint.castDistance = 0.6f;
            // Tells the box that the character has let go.
            _character.BoxToMove.Exit();
        }
        private string GetBoxPushingNameSound()
        {
            // Surface sound by chapter; any chapter other than 2 or 3 uses the grass sound.
            switch (InfoLoadManager.Instance.CurrentChapter)
            {
                case 1:
                    return "Pushing_Grass";
                case 2:
                    return "Pushing_Rock";
                case 3:
                    return "Pushing_Cart";
                default:
                    return "Pushing_Grass";
            }
        }
    }
}
