/*
 * Launches the character off a mushroom and steers it in the air until it lands or grabs a ledge.
 * Entry computes the launch velocity from jump height, gravity, the mushroom's strength and its
 * rotation. Act applies horizontal input and facing each frame and plays a jump-hit animation on
 * attack. Reason returns to idle on the ground after half a second and allows a jump. Otherwise it
 * probes ahead with three map-layer rays to find a climbable ledge, snapping onto it and switching
 * to climbing. Leaving restores the normal in-air damping.
 */
using Assets.Scripts.FSM;
using UnityEngine;
namespace Assets.Scripts.CharacterControlling
{
    public class CharacterMushroomState : FSMState
    {
        private FSMCharacterControl _character;
        private float _timeMushroom;
        private Vector3 _inputVector;
        public CharacterMushroomState(FSMCharacterControl character)
        {
            _character = character;
            stateID = StateID.CharacterMushroom;
        }
        public override void Reason()
        {
            if (_character.Controller.isGrounded && _timeMushroom > 0.5f)
            {
                _character.SetTransition(Transition.CharacterIdle);
                return;
            }
            if (_character.WasJumpPressed)
            {
                _character.Controller.collisionState.below = true;
                _character.SetTransition(Transition.CharacterJump);
                return;
            }
            LayerMask layerMask = 1 << LayerMask.NameToLayer("Map");
            // The rays point diagonally forward and up at 45 degrees in the facing direction.
            Vector2 direction = Vector2.right * Mathf.Sign(_character.Transform.lossyScale.x) + Vector2.up;
            // Three 0.85-unit probes: from the feet, from just above mid-height, and from 0.6
            // above the head.
            RaycastHit2D wallHit = Physics2D.Raycast(new Vector2(_character.Transform.position.x, _character.Controller.CapsuleCollider.bounds.min.y), direction, 0.85f, layerMask);
            RaycastHit2D middleHit = Physics2D.Raycast(new Vector2(_character.Transform.position.x, (_character.Controller.CapsuleCollider.bounds.min.y + _character.Controller.CapsuleCollider.bounds.max.y) / 2f + 0.2f), direction, 0.85f, layerMask);
            RaycastHit2D headHit = Physics2D.Raycast(new Vector2(_character.Transform.position.x, _character.Controller.CapsuleCollider.bounds.max.y + 0.6f), direction, 0.85f, layerMask);
            // When the feet ray misses, a mid-height hit is used as the wall hit.
            if (middleHit && !wallHit)
            {
                wallHit = middleHit;
            }
            // There is no ledge when no wall was found, the head ray is blocked, or the wall is
            // tagged Breakable or MobileBox.
            if (!wallHit || headHit || wallHit.transform.CompareTag("Breakable") || wallHit.transform.CompareTag("MobileBox"))
            {
                return;
            }
            // Casts down one cell height from 1.75 cells above the wall hit, shifted sideways by
            // 0.1 times the x scale, to find the top surface of the ledge.
            RaycastHit2D ledgeHit = Physics2D.Raycast(wallHit.point + Vector2.up * _character.Map.CellSize.y * 1.75f + 0.1f * _character.Transform.lossyScale.x * Vector2.right, Vector2.down, _character.Map.CellSize.y, layerMask);
            // Climbs only if a zero-length ray finds no map collider at the point one capsule
            // height above the ledge surface.
            if (ledgeHit && !Physics2D.Raycast(ledgeHit.point + Vector2.up * _character.Controller.CapsuleCollider.size.y, Vector2.zero, 0f, layerMask))
            {
                // A fixed offset from the ledge point places the character for the edge-climb
                // animation, which is advanced one frame before the transition.
                Vector2 climbPosition = ledgeHit.point + new Vector2(-0.09f, -1.37f);
                _character.Transform.position = new Vector3(climbPosition.x, climbPosition.y, _character.Transform.position.z);
                _character.AnimationSystem.AnimationState.SetAnimation(0, "08_edge_climbing", loop: false);
                _character.AnimationSystem.Update(Time.deltaTime);
                _character.SetTransition(Transition.CharacterClimb);
            }
        }
        public override void Act()
        {
            _timeMushroom += Time.deltaTime;
            _inputVector = new Vector3(CnControls.CnInputManager.GetAxis("Horizontal"), CnControls.CnInputManager.GetAxis("Vertical"));
            if (_inputVector.x > 0f)
            {
                // Moves at full speed in the input direction whatever the stick magnitude, with
                // facing turned to match.
                _character.Move(1f);
                if (_character.Transform.lossyScale.x < 0f)
                {
                    Utils.SetGlobalScale(_character.Transform, new Vector3(1f, 1f, 1f));
                }
            }
            else if (_inputVector.x < 0f)
            {
                _character.Move(-1f);
                if (_character.Transform.lossyScale.x > 0f)
                {
                    Utils.SetGlobalScale(_character.Transform, new Vector3(-1f, 1f, 1f));
                }
            }
            else
            {
                _character.Move(0f);
            }
            // Attack plays the air hit once, unless NpcJump is set.
            if (_character.WasAttackPressed && !_character.NpcJump)
            {
                _character.AnimationSystem.AnimationState.SetAnimation(0, "20_jump_hit", loop: false);
                _character.WasAttackPressed = false;
            }
        }
        public override void DoBeforeEntering()
        {
            // Speed follows v = sqrt(2·h·g), with the height scaled from 1.5x to 5x by Strength;
            // for example, height 2, gravity -20 and Strength 0 give sqrt(120) ≈ 10.95. Lerp
            // clamps Strength to 0–1.
            float launchSpeed = Mathf.Sqrt(2f * _character.JumpHeight * -_character.Gravity * Mathf.Lerp(1.5f, 5f, _character.MushroomToHandle.Strength));
            // Rotation splits the speed: an upright mushroom gives all of it vertically. A z tilt
            // of 90 gives a horizontal speed of -launchSpeed, that is, leftward; the vertical part
            // is always upward because of Abs.
            float verticalSpeed = Mathf.Abs(launchSpeed * Mathf.Cos(_character.MushroomToHandle.Transform.rotation.eulerAngles.z * Mathf.Deg2Rad));
            float horizontalSpeed = -launchSpeed * Mathf.Sin(_character.MushroomToHandle.Transform.rotation.eulerAngles.z * Mathf.Deg2Rad);
            // Sideways launches faster than 0.5 use the mushroom damping, which DoBeforeLeaving
            // restores.
            if (horizontalSpeed > 0.5f || horizontalSpeed < -0.5f)
            {
                _character.InAirDamping = _character.MushroomInAirDamping;
            }
            _character.Velocity = new Vector2(horizontalSpeed, verticalSpeed);
            _character.NotGroundedTime = 0f;
            _timeMushroom = 0f;
            _character.AnimationSystem.AnimationState.SetAnimation(0, "05_jump", loop: false);
            if (_character.OnMushroomJumpDelegate != null)
            {
                _character.OnMushroomJumpDelegate();
            }
        }
        public override void DoBeforeLeaving()
        {
            _character.InAirDamping = _character.InitialInAirDamping;
        }
    }
}
