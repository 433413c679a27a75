/*
 * Handles skating on ice: Reason plays a rate-limited hit animation or requests the ice jump,
 * while Act turns horizontal input into a unit direction that it passes to MoveWithInertia every
 * frame. Input also turns the character to face the stick and layers a looping legs animation on
 * track 1, whose playback speed follows the current horizontal speed; releasing input clears that
 * track. Foot IK snaps to the ground on steep slopes or when track 1 is empty. Entering starts the
 * skating animation and may scale the velocity. Leaving clears track 1, restores the IK settings
 * and starts the inertia adjuster coroutine.
 */
using Assets.Scripts.FSM;
using UnityEngine;
namespace Assets.Scripts.CharacterControlling
{
    public class CharacterIceState : FSMState
    {
        private FSMCharacterControl _character;
        private Vector3 _inputVector;
        /// <summary>
        /// Time.time of the last hit, which allows at most one hit every 0.3 seconds.
        /// </summary>
        private float _lastHitTime;
        public CharacterIceState(FSMCharacterControl character)
        {
            _character = character;
            stateID = StateID.CharacterIce;
        }
        public override void Reason()
        {
            // Attack is consumed only when the 0.3 s cooldown has passed; otherwise the flag stays
            // set and a jump press can still be handled by the next branch.
            if (_character.WasAttackPressed && Time.time - _lastHitTime > 0.3f)
            {
                _lastHitTime = Time.time;
                _character.AnimationSystem.AnimationState.SetAnimation(0, "16_hit_1", loop: false);
                _character.WasAttackPressed = false;
            }
            else if (_character.WasJumpPressed)
            {
                _character.SetTransition(Transition.CharacterJumpIce);
                _character.WasJumpPressed = false;
            }
        }
        public override void Act()
        {
            float axis = CnControls.CnInputManager.GetAxis("Horizontal");
            if (axis != 0f)
            {
                // Flips by setting the global x scale to the input sign while keeping its
                // magnitude, then updates the animation system by one frame's time.
                if (Mathf.Sign(axis) != Mathf.Sign(_character.Transform.lossyScale.x))
                {
                    Utils.SetGlobalScale(_character.Transform, new Vector3(Mathf.Sign(axis) * Mathf.Abs(_character.Transform.lossyScale.x), _character.Transform.lossyScale.y, _character.Transform.lossyScale.z));
                    _character.AnimationSystem.Update(Time.deltaTime);
                }
                // Only the sign is kept, so any stick deflection pushes at full strength.
                _inputVector = new Vector3(Mathf.Sign(axis), 0f, 0f);
                Spine.TrackEntry current = _character.AnimationSystem.AnimationState.GetCurrent(1);
                // Starts the legs loop on track 1 only if it is not already playing there, so it
                // is not restarted every frame.
                if (current == null || current.animation == null || !current.animation.name.Equals("19_hit_legs_only"))
                {
                    Spine.TrackEntry trackEntry = _character.AnimationSystem.AnimationState.SetAnimation(1, "19_hit_legs_only", loop: true);
                    trackEntry.alpha = 1f;
                    trackEntry.mixDuration = 0.1f;
                    // The speed ratio maps to a playback rate of 1 to 1.5; for example, velocity 4
                    // with a maximum of 8 gives 1.25. Mathf.Lerp clamps the ratio, so speeds above
                    // the maximum still give 1.5.
                    trackEntry.TimeScale = Mathf.Lerp(1f, 1.5f, Mathf.Abs(_character.Velocity.x) / _character.IceMaximumSpeed);
                }
                else
                {
                    current.TimeScale = Mathf.Lerp(1f, 1.5f, Mathf.Abs(_character.Velocity.x) / _character.IceMaximumSpeed);
                }
            }
            else
            {
                Spine.TrackEntry current = _character.AnimationSystem.AnimationState.GetCurrent(1);
                if (current != null && current.animation != null && current.animation.name.Equals("19_hit_legs_only"))
                {
                    // Clears track 1 only if it holds the legs loop, leaving any other track-1
                    // animation alone.
                    _character.AnimationSystem.AnimationState.ClearTrack(1);
                }
                // Zero input lets MoveWithInertia coast instead of push.
                _inputVector = Vector3.zero;
            }
            // Beyond ±30 degrees of slope, or with nothing on track 1, the feet warp to the
            // ground.
            if (_character.Controller.collisionState.slopeAngle > 30f || _character.Controller.collisionState.slopeAngle < -30f || _character.AnimationSystem.AnimationState.GetCurrent(1) == null)
            {
                _character.LeftLegIkConstraint.WarpToGrounded = true;
                _character.LeftFootIkConstraint.WarpToGrounded = true;
                _character.RightLegIkConstraint.WarpToGrounded = true;
                _character.RightFootIkConstraint.WarpToGrounded = true;
            }
            else
            {
                _character.LeftLegIkConstraint.WarpToGrounded = false;
                _character.LeftFootIkConstraint.WarpToGrounded = false;
                _character.RightLegIkConstraint.WarpToGrounded = false;
                _character.RightFootIkConstraint.WarpToGrounded = false;
            }
            _character.MoveWithInertia(_inputVector.x);
        }
        public override void DoBeforeEntering()
        {
            // The initial direction follows the facing; Act overwrites it every frame.
            _inputVector = new Vector3(Mathf.Sign(FSMCharacterControl.Instance.Transform.lossyScale.x), 0f, 0f);
            _character.LeftLegIkConstraint.castDistance = 0.8f;
            _character.LeftFootIkConstraint.castDistance = 0.8f;
            _character.RightLegIkConstraint.castDistance = 0.8f;
            _character.RightFootIkConstraint.castDistance = 0.8f;
            _character.AnimationSystem.AnimationState.SetAnimation(0, "11_ice_skating", loop: true);
            // Velocity is scaled on entry except when landing from an ice jump, so chained ice
            // jumps keep their speed.
            if (_character.Fsm.LastStateId != StateID.CharacterJumpIce)
            {
                _character.Velocity *= _character.OnIceActivatedCoeffitient;
            }
            _character.AnimationSystem.Update(Time.deltaTime);
        }
        public override void DoBeforeLeaving()
        {
            _character.AnimationSystem.AnimationState.ClearTrack(1);
            _character.LeftLegIkConstraint.WarpToGrounded = false;
            _character.LeftFootIkConstraint.WarpToGrounded = false;
            _character.RightLegIkConstraint.WarpToGrounded = false;
            _character.RightFootIkConstraint.WarpToGrounded = false;
            _character.LeftLegIkConstraint.castDistance = 0.6f;
            _character.LeftFootIkConstraint.castDistance = 0.6f;
            _character.RightLegIkConstraint.castDistance = 0.6f;
            _character.RightFootIkConstraint.castDistance = 0.6f;
            // Downward velocity is dropped on leaving; upward velocity is kept.
            _character.Velocity.y = Mathf.Clamp(_character.Velocity.y, 0f, float.MaxValue);
            // Hands the remaining ice momentum to a coroutine on the character.
            _character.StartCoroutine(_character.IceInertiaSpeedAdjuster());
        }
    }
}
