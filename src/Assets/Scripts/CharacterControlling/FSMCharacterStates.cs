/*
 * Implements the player character's behaviours as states of a finite state machine: idle, running,
 * jumping, jumping on ice, damaged, shooting, edge climbing and sword fighting. Every state keeps
 * the same FSMCharacterControl and works through its shared input flags (WasAttackPressed,
 * WasJumpPressed), its airborne timers, its Velocity, its controller and its skeleton animation.
 * Reason reads input and physics and calls SetTransition. Act drives movement. DoBeforeEntering
 * and DoBeforeLeaving set up and undo animation, IK flags, parenting and camera settings. In most
 * Reason methods the first transition requested returns at once, so the order of the checks sets
 * their priority; fighting also chains hits through SingleAction and TryTransition.
 */
using Assets.Scripts.FSM;
using UnityEngine;

namespace Assets.Scripts.CharacterControlling
{
    /// <summary>
    /// Standing state; it can lead to fighting, jumping or running.
    /// </summary>
    public class CharacterIdleState : FSMState
    {
        private FSMCharacterControl _character;

        public CharacterIdleState(FSMCharacterControl character)
        {
            _character = character;
            stateID = StateID.CharacterIdle;
        }

        /// <summary>
        /// Priority is attack, then jump, then run. Jumping also starts when NotGroundedTime
        /// exceeds 0.1, so a very brief loss of ground contact does not switch to the jump state.
        /// </summary>
        public override void Reason()
        {
            if (_character.WasAttackPressed)
            {
                _character.SetTransition(Transition.CharacterFight);
                return;
            }
            if (_character.WasJumpPressed || (_character.NotGroundedTime > .1f))
            {
                _character.SetTransition(Transition.CharacterJump);
                return;
            }
            // Running only starts when a ray of length 1 toward the pressed side finds nothing on
            // the "Map" layer, so holding into a wall keeps the character idle. Mathf.Sign gives
            // -1 for left input and 1 for right; zero input never reaches this point.
            if (CnControls.CnInputManager.GetAxis("Horizontal") != 0)
            {
                var mask = (LayerMask)(1 << LayerMask.NameToLayer("Map"));
                var dir = Vector2.right * Mathf.Sign(CnControls.CnInputManager.GetAxis("Horizontal"));
                var hit = Physics2D.Raycast(_character.Transform.position, dir, 1f, mask);
                if (!hit)
                {
                    _character.SetTransition(Transition.CharacterRun);
                    return;
                }
            }
        }

        public override void Act()
        {
            // Passes a zero direction to Move on every Act call while idle.
            _character.Move(0);
        }

        /// <summary>
        /// Plays landing feedback when needed, then picks the ledge pose or the normal idle pose
        /// and sets the IK constraint flags to match.
        /// </summary>
        public override void DoBeforeEntering()
        {
            _character.StepHandle();

            // The landing sound and "Ground" effect play only when the previous state was jumping
            // or the mushroom bounce, not when returning from running or fighting.
            if (_character.Fsm.LastStateId == StateID.CharacterJump || _character.Fsm.LastStateId == StateID.CharacterMushroom)
            {
                _character.SoundEvent.Invoke("Landing");
                _character.AddFx("Ground");
            }

            // The ledge probe starts sign(lossyScale.x) / 1.4 ≈ 0.714 units ahead on the facing
            // side and casts down for one cell height plus 1. For example, facing left with
            // scale.x -1, the origin is x − 0.714. If no platform is found there, the character
            // stands at an edge.
            if (_character.Controller.isGrounded)
            {
                // Both solid and one-way platform layers count as ground ahead of the feet.
                LayerMask mask = new LayerMask();
                mask |= _character.Controller.platformMask;
                mask |= _character.Controller.oneWayPlatformMask;
                RaycastHit2D hit = Physics2D.Raycast(FSMCharacterControl.Instance.Transform.position + 
                    new Vector3(System.Math.Sign(FSMCharacterControl.Instance.Transform.lossyScale.x) / 1.4f, 0), Vector2.down, _character.Map.CellSize.y + 1, mask);
                // At an edge only the right foot and right leg constraints get the additional
                // flag, the looping edge-standing animation plays with a balance sound, and the
                // return skips the normal idle setup below.
                if (!hit)
                {
                    _character.RightFootIkConstraint.NeedsAdditional = true;
                    _character.RightLegIkConstraint.NeedsAdditional = true;
                    _character.AnimationSystem.AnimationState.SetAnimation(0, "09_edge_standing", true);
                    _character.SoundEvent.Invoke("balance_", true, 1, 3);
                    return;
                }
                // Solid ground ahead: all four constraints are flagged and the looping idle plays.
                // The return keeps the airborne setup below from running twice.
                _character.LeftLegIkConstraint.NeedsAdditional = true;
                _character.LeftFootIkConstraint.NeedsAdditional = true;
                _character.RightFootIkConstraint.NeedsAdditional = true;
                _character.RightLegIkConstraint.NeedsAdditional = true;
                _character.AnimationSystem.AnimationState.SetAnimation(0, "01_idle", true);
                return;
            }
            // Entered while not grounded: the same setup as flat ground, without the ledge probe.
            _character.LeftLegIkConstraint.NeedsAdditional = true;
            _character.LeftFootIkConstraint.NeedsAdditional = true;
            _character.RightFootIkConstraint.NeedsAdditional = true;
            _character.RightLegIkConstraint.NeedsAdditional = true;
            _character.AnimationSystem.AnimationState.SetAnimation(0, "01_idle", true);
        }

        /// <summary>
        /// Clears all four IK flags set on entry, so the next state starts with them off.
        /// </summary>
        public override void DoBeforeLeaving()
        {
            _character.LeftLegIkConstraint.NeedsAdditional = false;
            _character.LeftFootIkConstraint.NeedsAdditional = false;
            _character.RightFootIkConstraint.NeedsAdditional = false;
            _character.RightLegIkConstraint.NeedsAdditional = false;
        }
    }

    /// <summary>
    /// Running state; it moves at full speed in the direction of the input.
    /// </summary>
    public class CharacterRunningState : FSMState
    {
        private FSMCharacterControl _character;
        /// <summary>
        /// Horizontal axis sampled in Reason and read by Act, so Act uses the value from the latest
        /// Reason call.
        /// </summary>
        private float _inputHorizontal;

        public CharacterRunningState(FSMCharacterControl character)
        {
            _character = character;
            stateID = StateID.CharacterRun;
        }

        /// <summary>
        /// Releasing the stick outranks attack and jump. After those checks, a ray of length 1 on
        /// the "Map" layer in the input direction sends the character back to idle against a wall.
        /// Idle's own ray then keeps it from starting to run again.
        /// </summary>
        public override void Reason()
        {
            _inputHorizontal = CnControls.CnInputManager.GetAxis("Horizontal");
            if (_inputHorizontal == 0)
            {
                _character.SetTransition(Transition.CharacterIdle);
                return;
            }
            if (_character.WasAttackPressed)
            {
                _character.SetTransition(Transition.CharacterFight);
                return;
            }
            if (_character.WasJumpPressed || (_character.NotGroundedTime > .1f))
            {
                _character.SetTransition(Transition.CharacterJump);
                return;
            }

            var mask = (LayerMask)(1 << LayerMask.NameToLayer("Map"));
            var dir = Vector2.right * Mathf.Sign(_inputHorizontal);
            var hitt = Physics2D.Raycast(new Vector2(_character.Transform.position.x, _character.Transform.position.y), dir, 1f, mask);
            if (hitt)
            {
                _character.SetTransition(Transition.CharacterIdle);
                return;
            }
        }

        /// <summary>
        /// Only the sign of the input reaches Move: an analog value of 0.3 and one of 1 both give
        /// direction 1.
        /// </summary>
        public override void Act()
        {
            _character.Move(_inputHorizontal != 0 ? Mathf.Sign(_inputHorizontal) : 0);
            // Slopes steeper than 15 in either sign choose the uphill or downhill loop from the
            // facing side. A positive slope facing right (scale.x > 0) plays "03_run_up"; facing
            // left it plays "04_run_down". A negative slope swaps these. The Contains check stops
            // the loop from restarting on every call.
            if (_character.Controller.collisionState.slopeAngle > 15)
            {
                if (!_character.AnimationSystem.AnimationName.Contains(_character.Transform.lossyScale.x > 0 ? "up" : "down"))
                {
                    _character.AnimationSystem.AnimationState.SetAnimation(0,
                        _character.Transform.lossyScale.x > 0 ? "03_run_up" : "04_run_down",
                        true);
                    return;
                }
                return;
            }
            else if (_character.Controller.collisionState.slopeAngle < -15)
            {
                if (!_character.AnimationSystem.AnimationName.Contains(_character.Transform.lossyScale.x > 0 ? "down" : "up"))
                {
                    _character.AnimationSystem.AnimationState.SetAnimation(0,
                   _character.Transform.lossyScale.x > 0 ? "04_run_down" : "03_run_up",
                   true);
                    return;
                }
                return;
            }
            // On flat ground "02_run" is set only when another animation is current, so the loop
            // is not reset on each update.
            if (!_character.AnimationSystem.AnimationName.Equals("02_run"))
            {
                _character.AnimationSystem.AnimationState.SetAnimation(0, "02_run", true);
                return;
            }
            return;
        }

        /// <summary>
        /// The entry animation depends only on the slope's sign, not on facing. If the facing side
        /// does not match, the first Act call replaces it.
        /// </summary>
        public override void DoBeforeEntering()
        {
            // Clears the cached axis so a value from an earlier run is not used before Reason
            // samples again.
            _inputHorizontal = 0;
            if (_character.Controller.collisionState.slopeAngle > 15)
            {
                _character.AnimationSystem.AnimationState.SetAnimation(0, "03_run_up", true);
            }
            else if (_character.Controller.collisionState.slopeAngle < -15)
            {
                _character.AnimationSystem.AnimationState.SetAnimation(0, "04_run_down", true);
            }
            else
            {
                _character.AnimationSystem.AnimationState.SetAnimation(0, "02_run", true);
            }
            // The start sound and the "Run" effect play once per entry.
            _character.SoundEvent.Invoke("Run_start");
            _character.AddFx("Run");
        }

        public override void DoBeforeLeaving()
        {
        }
    }

    /// <summary>
    /// Airborne state: ledge grabbing, an air attack with a cooldown, and one extra air jump per
    /// airborne stretch.
    /// </summary>
    public class CharacterJumpingState : FSMState
    {
        private FSMCharacterControl _character;
        /// <summary>
        /// True when the jump started on the ground. Landing is only detected after the controller
        /// has reported not grounded once, so the takeoff frame is not read as a landing.
        /// </summary>
        private bool _wasGrounded;
        /// <summary>
        /// Whether the single air jump has been used. It is reset on entry except after a mushroom
        /// bounce.
        /// </summary>
        private bool _hadSecondJump;
        /// <summary>
        /// Holds the Time.time of the last air attack, used for a 0.4 second cooldown.
        /// </summary>
        private float _timeSinceLastAttack;
        

        public CharacterJumpingState(FSMCharacterControl character)
        {
            _character = character;
            stateID = StateID.CharacterJump;
        }

        /// <summary>
        /// Landing returns to idle. The first airborne report after a ground takeoff only clears
        /// _wasGrounded, and nothing else is checked while still grounded.
        /// </summary>
        public override void Reason()
        {
            if (!_wasGrounded && _character.Controller.isGrounded)
            {
                _character.SetTransition(Transition.CharacterIdle);
                return;
            }
            if (_wasGrounded && !_character.Controller.isGrounded)
            {
                _wasGrounded = false;
                return;
            }
            if (_character.Controller.isGrounded)
                return;

            // Airborne, the character is detached from any parent transform.
            if (_character.Transform.parent != null)
            {
                _character.Transform.SetParent(null);
            }
            // Ledge probe: three rays of length 0.85 go diagonally forward and up (facing side
            // plus up, 45 degrees, not normalized). They start at the capsule's bottom, 0.2 above
            // its middle and 0.6 above its top, against PlatformsToClingMask.
            Vector2 dir;
            dir = Vector2.right * Mathf.Sign(_character.Transform.lossyScale.x) + Vector2.up;
            var hitt = Physics2D.Raycast(new Vector2(_character.Transform.position.x,
                    _character.Controller.CapsuleCollider.bounds.min.y), dir, .85f, _character.PlatformsToClingMask);
            var hitt1 = Physics2D.Raycast(new Vector2(_character.Transform.position.x,
                    (_character.Controller.CapsuleCollider.bounds.min.y + _character.Controller.CapsuleCollider.bounds.max.y) / 2f +
                    0.2f), dir, .85f, _character.PlatformsToClingMask);
            var hitt2 = Physics2D.Raycast(new Vector2(_character.Transform.position.x,
                    _character.Controller.CapsuleCollider.bounds.max.y + 0.6f), dir, .85f, _character.PlatformsToClingMask);
 
            // The middle ray stands in when the bottom ray misses, so contact at either height
            // counts as a wall in front.
            if (hitt1 && !hitt) hitt = hitt1; 

            if (hitt)
            {
                // A hit from the top ray means the wall continues above the head, so there is no
                // ledge. Objects tagged Breakable or MobileBox are never grabbed.
                var hittedBox = hitt2;
                if (hittedBox) return;
                if (hitt.transform.CompareTag("Breakable")
                    || hitt.transform.CompareTag("MobileBox")) return;
                // Finds the ledge top with a downward ray one cell high. It starts 1.75 cells
                // above the wall hit, moved 0.1 × scale.x toward the facing side. For example,
                // cell height 1, hit at (5, 2), facing right: the origin is (5.1, 3.75) and the
                // ray reaches y 2.75.
                var hit = Physics2D.Raycast(hitt.point +
                               Vector2.up * _character.Map.CellSize.y * 1.75f +
                                _character.Transform.lossyScale.x * 0.1f * Vector2.right,
                                Vector2.down, _character.Map.CellSize.y, _character.PlatformsToClingMask);

                if (hit)
                {
                    // A zero-length cast one capsule height above the ledge surface tests for
                    // overlap. If something occupies that space, the character would not fit, so
                    // it does not climb.
                    if (Physics2D.Raycast(hit.point + Vector2.up * _character.Controller.CapsuleCollider.size.y, 
                        Vector2.zero, 0, _character.PlatformsToClingMask)) return;
                    // Places the transform at the fixed offset (-0.09, -1.37) from the ledge
                    // point, the same for both facing sides, keeping z unchanged.
                    var pointa = hit.point + new Vector2(-.09f, -1.37f);
                    _character.Transform.position = new Vector3(pointa.x, pointa.y, _character.Transform.position.z);

                    // Starts the one-shot climb animation and advances the skeleton by
                    // Time.deltaTime right away, before the climb transition is requested.
                    _character.AnimationSystem.AnimationState.SetAnimation(0, "08_edge_climbing", false);
                    _character.AnimationSystem.Update(Time.deltaTime);
                    _character.SetTransition(Transition.CharacterClimb);
                }
            }


        }

        /// <summary>
        /// Air control uses the sign of the input. The attack branch returns, so an attack and an
        /// air jump never start in the same call.
        /// </summary>
        public override void Act()
        {
            var inputHorizontal = CnControls.CnInputManager.GetAxis("Horizontal");
            _character.Move(inputHorizontal != 0 ? Mathf.Sign(inputHorizontal) : 0);

            // Attacks only when more than 0.4 seconds have passed since the last air attack, then
            // consumes the attack flag. Within the cooldown the flag stays set.
            if (_character.WasAttackPressed && Time.time - _timeSinceLastAttack > 0.4f)
            {
                _timeSinceLastAttack = Time.time;
                _character.AnimationSystem.AnimationState.SetAnimation(0, "20_jump_hit", false);
                _character.WasAttackPressed = false;
                return;
            }
            // One air jump per airborne stretch. It resets the airborne timers and sets vertical
            // speed to sqrt(2 · JumpHeight · −Gravity), the takeoff speed that reaches JumpHeight
            // under constant negative gravity. For example, JumpHeight 2 and Gravity −25 give
            // sqrt(100) = 10. The jump flag is not cleared here; _hadSecondJump blocks a repeat.
            if (_character.WasJumpPressed && !_hadSecondJump)
            {
                _hadSecondJump = true;
                _character.LastNotGroundedTime = Time.time;
                _character.NotGroundedTime = 0;
                _character.AddFx("Second_Jump", 0);             
                _character.AnimationSystem.AnimationState.SetAnimation(0, "07_double_jump", false);
                _character.SoundEvent.Invoke("Jump_double");
                _character.Velocity.y = Mathf.Sqrt(2f * _character.JumpHeight * -_character.Gravity);             
            }

            
        }

        /// <summary>
        /// Consumes the jump flag, drops the SwitchableColliders layer from the platform mask,
        /// detaches from any parent and ignores one-way platforms for this frame, then starts the
        /// takeoff.
        /// </summary>
        public override void DoBeforeEntering()
        {
            _character.WasJumpPressed = false;
            // Tests the bit before subtracting, because subtracting only clears the layer when its
            // bit is already set; otherwise it would change other bits of the mask.
            if((_character.Controller.platformMask & (1 << LayerMask.NameToLayer("SwitchableColliders"))) != 0)
            {
                _character.Controller.platformMask -= (1 << LayerMask.NameToLayer("SwitchableColliders"));
            }
                         
                
            // When parented, the character is lifted 0.3 units and Platform is cleared before
            // detaching, keeping its world position.
            if (_character.Transform.parent != null)
            {
                _character.Transform.position = new Vector3(_character.Transform.position.x,
                    _character.Transform.position.y + 0.3f,
                    _character.Transform.position.z);
                _character.Platform = null;
                _character.Transform.SetParent(null, true);
            }
            _character.Transform.SetParent(null, true);
            _character.Controller.ignoreOneWayPlatformsThisFrame = true;
            
            // After a mushroom bounce the launch is played as the air jump, and the air jump is
            // marked used, so no further jump is possible. The return skips the normal takeoff.
            if (_character.Fsm.LastStateId == StateID.CharacterMushroom)
            {
                _character.AnimationSystem.AnimationState.SetAnimation(0, "07_double_jump", false);
                _character.Velocity.y = Mathf.Sqrt(2f * _character.JumpHeight * -_character.Gravity);
                _character.SoundEvent.Invoke("Jump_double");
                _character.LastNotGroundedTime = Time.time;
                _character.NotGroundedTime = 0;
                _hadSecondJump = true;
                return;
            }
            

            // From the ground: "05_jump" plays and the takeoff velocity is set, with no jump sound
            // after climbing or a liana. Entered while airborne, for example after walking off an
            // edge, only the fall loop plays and no upward velocity is added.
            _hadSecondJump = false;
            if (_character.Controller.isGrounded)
            {              
                _wasGrounded = true;
                _character.AnimationSystem.AnimationState.SetAnimation(0, "05_jump", false);
                _character.Velocity.y = Mathf.Sqrt(2f * _character.JumpHeight * -_character.Gravity);
                if (_character.Fsm.LastStateId != StateID.CharacterClimb && _character.Fsm.LastStateId != StateID.CharacterLiana)
                {
                    _character.SoundEvent.Invoke("Jump_", true, 1, 2);
                    return;
                }
            }
            else
            {
                _character.AnimationSystem.AnimationState.SetAnimation(0, "06_fall_loop", true);
            }
            
        }

        public override void DoBeforeLeaving()
        {
        }

        public override void SingleAction(bool hit)
        {
        }
    }

    /// <summary>
    /// Ice variant of the jump: horizontal motion is fixed at takeoff, and the input only turns the
    /// character to face a side.
    /// </summary>
    public class CharacterJumpingIceState : FSMState
    {
        private FSMCharacterControl _character;
        private bool _wasGrounded;
        private bool _hadSecondJump;
        private float _timeSinceLastAttack;
        /// <summary>
        /// Horizontal direction for the whole jump, as a fraction of run speed. For example,
        /// Velocity.x 3 with RunSpeed 6 gives 0.5, half of full speed.
        /// </summary>
        private float _dir;

        public CharacterJumpingIceState(FSMCharacterControl character)
        {
            _character = character;
            stateID = StateID.CharacterJumpIce;
        }

        /// <summary>
        /// Same landing and ledge-grab logic as the normal jump state, without detaching from a
        /// parent here; entry already does that.
        /// </summary>
        public override void Reason()
        {
            if (!_wasGrounded && _character.Controller.isGrounded)
            {
                _character.SetTransition(Transition.CharacterIdle);
                return;
            }
            if (_wasGrounded && !_character.Controller.isGrounded)
            {
                _wasGrounded = false;
                return;
            }
            if (_character.Controller.isGrounded)
                return;

            Vector2 dir;
            dir = Vector2.right * Mathf.Sign(_character.Transform.lossyScale.x) + Vector2.up;
            var hitt = Physics2D.Raycast(new Vector2(_character.Transform.position.x,
                    _character.Controller.CapsuleCollider.bounds.min.y), dir, .85f, _character.PlatformsToClingMask);
            var hitt1 = Physics2D.Raycast(new Vector2(_character.Transform.position.x,
                    (_character.Controller.CapsuleCollider.bounds.min.y + _character.Controller.CapsuleCollider.bounds.max.y) / 2f +
                    0.2f), dir, .85f, _character.PlatformsToClingMask);
            var hitt2 = Physics2D.Raycast(new Vector2(_character.Transform.position.x,
                    _character.Controller.CapsuleCollider.bounds.max.y + 0.6f), dir, .85f, _character.PlatformsToClingMask);
            

            if (hitt1 && !hitt) hitt = hitt1;
            if (hitt)
            {
                var hittedBox = hitt2;
                if (hittedBox) return;
                if (hitt.transform.CompareTag("Breakable")
                    || hitt.transform.CompareTag("MobileBox")) return;
                var hit = Physics2D.Raycast(hitt.point +
                               Vector2.up * _character.Map.CellSize.y * 1.75f +
                                _character.Transform.lossyScale.x * 0.1f * Vector2.right,
                                Vector2.down, _character.Map.CellSize.y, _character.PlatformsToClingMask);

                if (hit)
                {
                    if (Physics2D.Raycast(hit.point + Vector2.up * _character.Controller.CapsuleCollider.size.y, Vector2.zero, 0, _character.PlatformsToClingMask)) return;
                    var pointa = hit.point + new Vector2(-.09f, -1.37f);
                    _character.Transform.position = new Vector3(pointa.x, pointa.y, _character.Transform.position.z);

                    _character.AnimationSystem.AnimationState.SetAnimation(0, "08_edge_climbing", false);
                    _character.AnimationSystem.Update(Time.deltaTime);
                    _character.SetTransition(Transition.CharacterClimb);
                }
            }

        }

        /// <summary>
        /// Moves with the stored _dir, not the current input. Input only sets the global x scale to
        /// +1 or -1 to face that way.
        /// </summary>
        public override void Act()
        {
            var inputHorizontal = CnControls.CnInputManager.GetAxis("Horizontal");
            _character.Move(_dir);

            if (inputHorizontal > 0 && _character.Transform.lossyScale.x < 0)
                Utils.SetGlobalScale(_character.Transform, new Vector3(1f, 1f, 1));
            if (inputHorizontal < 0 && _character.Transform.lossyScale.x > 0)
                Utils.SetGlobalScale(_character.Transform, new Vector3(-1f, 1f, 1));
            
            // Same 0.4 second air attack cooldown and single air jump as the normal jump state.
            if (_character.WasAttackPressed && Time.time - _timeSinceLastAttack > 0.4f)
            {
                _timeSinceLastAttack = Time.time;
                _character.AnimationSystem.AnimationState.SetAnimation(0, "20_jump_hit", false);
                _character.WasAttackPressed = false;
                return;
            }
            if (_character.WasJumpPressed && !_hadSecondJump)
            {
                _hadSecondJump = true;
                _character.LastNotGroundedTime = Time.time;
                _character.NotGroundedTime = 0;
                _character.AddFx("Second_Jump", 0);
                _character.AnimationSystem.AnimationState.SetAnimation(0, "07_double_jump", false);
                _character.SoundEvent.Invoke("Jump_double");
                _character.Velocity.y = Mathf.Sqrt(2f * _character.JumpHeight * -_character.Gravity);
            }
        }

        /// <summary>
        /// Always lifts the character 0.3 units, even when not parented. Unlike the normal jump
        /// there is no mushroom case, so the air jump is always available again.
        /// </summary>
        public override void DoBeforeEntering()
        {
            _character.Transform.position = new Vector3(_character.Transform.position.x,
                _character.Transform.position.y + 0.3f,
                _character.Transform.position.z);

            // A RunSpeed of zero or less gives direction 0 instead of dividing by it.
            _dir = _character.RunSpeed > 0 ? (_character.Velocity.x / _character.RunSpeed) : 0;
            _character.WasJumpPressed = false;
            if ((_character.Controller.platformMask & (1 << LayerMask.NameToLayer("SwitchableColliders"))) != 0)
            {
                _character.Controller.platformMask -= (1 << LayerMask.NameToLayer("SwitchableColliders"));
            }
            _character.Transform.SetParent(null, true);
            _character.Controller.ignoreOneWayPlatformsThisFrame = true;
            _hadSecondJump = false;
            if (_character.Controller.isGrounded)
            {
                _wasGrounded = true;
                _character.AnimationSystem.AnimationState.SetAnimation(0, "05_jump", false);
                _character.Velocity.y = Mathf.Sqrt(2f * _character.JumpHeight * -_character.Gravity);
                if (_character.Fsm.LastStateId != StateID.CharacterClimb && _character.Fsm.LastStateId != StateID.CharacterLiana)
                {
                    _character.SoundEvent.Invoke("Jump_", true, 1, 2);
                    return;
                }
            }
            else
            {
                _character.AnimationSystem.AnimationState.SetAnimation(0, "06_fall_loop", true);
            }
            

        }

        public override void DoBeforeLeaving()
        {
        }

        public override void SingleAction(bool hit)
        {
        }
    }

    /// <summary>
    /// Hit reaction. Its own Reason requests no transition.
    /// </summary>
    public class CharacterDamagedState : FSMState
    {
        private FSMCharacterControl _character;

        public CharacterDamagedState(FSMCharacterControl character)
        {
            _character = character;
            stateID = StateID.CharacterDmgd;
        }

        public override void Reason()
        {
        }

        public override void Act()
        {
            // Holds the airborne timer at zero and passes zero to Move while damaged.
            _character.NotGroundedTime = 0;
            _character.Move(0);
        }

        /// <summary>
        /// Each hit disables the sword and removes one hit point. At zero or below, a life is lost,
        /// controller velocity is zeroed, hit points are set back to 1, the died delegate runs if
        /// assigned, and the death animation and sound play. For example, 1 hit point drops to 0,
        /// then a life is lost and it returns to 1.
        /// </summary>
        public override void DoBeforeEntering()
        {
            _character.Sword.IsActive = false;
            _character.HitPoints--;
            if (_character.HitPoints <= 0)
            {
                _character.Lives--;
                _character.Controller.velocity = Vector3.zero;
                
                _character.HitPoints = 1;
                if (_character.OnPlayerDiedDelegate != null) _character.OnPlayerDiedDelegate();
                _character.AnimationSystem.AnimationState.SetAnimation(0, "23_death", false);                
                _character.SoundEvent.Invoke("Death");
            }
            // On every hit, not only on death, Beans is reloaded from the "BeanValue" preference,
            // or set to 0 when the key is absent. The indicators are then refreshed and deathEvent
            // is invoked.
            if (PlayerPrefs.HasKey("BeanValue"))
            {
                _character.Beans = PlayerPrefs.GetInt("BeanValue");
            }
            else _character.Beans = 0;
            _character.UpdateHitpointIndicatiors();
            _character.deathEvent.Invoke();
        }

        public override void DoBeforeLeaving()
        {
        }
    }

    /// <summary>
    /// Shot pose that ends after 0.467 seconds.
    /// </summary>
    public class CharacterShootingState : FSMState
    {
        private FSMCharacterControl _character;
        private float _timeEnter;
        public CharacterShootingState(FSMCharacterControl character)
        {
            _character = character;
            stateID = StateID.CharacterShoot;
        }

        /// <summary>
        /// Both checks run without returning, so a jump and the timeout can both request a
        /// transition in the same call, with idle requested last.
        /// </summary>
        public override void Reason()
        {
            
            if (_character.WasJumpPressed)
            {
                _character.SetTransition(Transition.CharacterJump);
            }

            if (Time.time - _timeEnter >= 0.467f)
            {
                _character.SetTransition(Transition.CharacterIdle);
            }
            
        }

        public override void Act()
        {
            
        }

        /// <summary>
        /// Records the entry time for the timeout, plays the one-shot shot animation and flags all
        /// four IK constraints; leaving clears them.
        /// </summary>
        public override void DoBeforeEntering()
        {
            _timeEnter = Time.time;
            _character.AnimationSystem.AnimationState.SetAnimation(0, "21_shot_idle", false);
            _character.LeftLegIkConstraint.NeedsAdditional = true;
            _character.LeftFootIkConstraint.NeedsAdditional = true;
            _character.RightFootIkConstraint.NeedsAdditional = true;
            _character.RightLegIkConstraint.NeedsAdditional = true;
        }

        public override void DoBeforeLeaving()
        {
            _character.LeftLegIkConstraint.NeedsAdditional = false;
            _character.LeftFootIkConstraint.NeedsAdditional = false;
            _character.RightFootIkConstraint.NeedsAdditional = false;
            _character.RightLegIkConstraint.NeedsAdditional = false;
        }
    }

    /// <summary>
    /// Edge climb. Its own Reason requests no transition.
    /// </summary>
    public class CharacterClimbingState : FSMState
    {
        private FSMCharacterControl _character;
        private bool _upOffsetReached;

        public CharacterClimbingState(FSMCharacterControl character)
        {
            _character = character;
            stateID = StateID.CharacterClimb;
        }

        public override void Reason()
        {
        }

        /// <summary>
        /// Pins the character on each Act call: zero velocity, cleared airborne timers, and the
        /// controller's below flag forced true so it counts as supported.
        /// </summary>
        public override void Act()
        {
            _character.Velocity = Vector3.zero;             
            _character.NotGroundedTime = 0;
            _character.LastNotGroundedTime = 0;
            _character.Controller.collisionState.below = true;
        }

        /// <summary>
        /// During the climb the camera follows the body bone and ignores its bounds. Leaving
        /// restores the transform target and bounds, so both hooks must run in pairs.
        /// </summary>
        public override void DoBeforeEntering()
        {
            _character.SoundEvent.Invoke("hero_climb_", true, 1, 2);
            CameraFollowSquare.Instance.PlayerTransform = _character.BodyBoneTransform;
            CameraFollowSquare.Instance.ListenToBounds = false;
        }

        public override void DoBeforeLeaving()
        {
            CameraFollowSquare.Instance.ListenToBounds = true;
            CameraFollowSquare.Instance.PlayerTransform = _character.Transform;
        }
    }

    /// <summary>
    /// Sword fighting with a chain of up to three hit animations.
    /// </summary>
    public class CharacterFightingState : FSMState
    {
        private FSMCharacterControl _character;
        /// <summary>
        /// Number of consecutive swings reported as hits; a miss resets it to 0.
        /// </summary>
        public int ComboState;
        /// <summary>
        /// Time of the latest swing. A gap of more than 5 seconds starts the next fight with a
        /// random hit.
        /// </summary>
        private float _lastHitTime;
        private bool _demandedTransition;
        /// <summary>
        /// Which hit animation (1 to 3) played last; -1 before the first fight.
        /// </summary>
        private int _lastHitId = -1;
        private Vector2 _inputVector;
        private int _rotate;

        public CharacterFightingState(FSMCharacterControl character)
        {
            _character = character;
            stateID = StateID.CharacterFight;
        }

        /// <summary>
        /// Only requests idle after TryTransition has set _demandedTransition.
        /// </summary>
        public override void Reason()
        {
            if (_demandedTransition)
            {
                _character.SetTransition(Transition.CharacterIdle);
            }
        }

        public override void Act()
        {
            _inputVector = new Vector2(CnControls.CnInputManager.GetAxis("Horizontal"), CnControls.CnInputManager.GetAxis("Vertical"));

            if (_inputVector.x > 0)
                _rotate = 1;
            else if (_inputVector.x < 0)
                _rotate = -1;
            else _rotate = 0;
            _character.Move(0);
        }

        /// <summary>
        /// Swaps RunSpeed for FightMoveSpeed; leaving restores it from cachedRunSpeed. The first
        /// swing is random in 1..2 (the int Random.Range excludes its maximum) after a 5 second
        /// gap, and otherwise alternates with the last one. The name adds the ints first: 15 + 1 =
        /// 16 gives "16_hit_1", and id 2 gives "17_hit_2".
        /// </summary>
        public override void DoBeforeEntering()
        {
            _character.RunSpeed = _character.FightMoveSpeed;
            ComboState = 0;
            _rotate = 0;
            _demandedTransition = false;
            if (_lastHitId == -1 || Time.time - _lastHitTime > 5)
            {
                var id = Random.Range(1, 3);
                _character.AnimationSystem.AnimationState.SetAnimation(0, 15 + id + "_hit_" + id, false);
                _lastHitId = id;
                _lastHitTime = Time.time;
            }
            else
            {
                _lastHitId = _lastHitId == 1 ? 2 : 1;
                _character.AnimationSystem.AnimationState.SetAnimation(0, 15 + _lastHitId + "_hit_" + _lastHitId, false);
                _lastHitTime = Time.time;
            }
            _character.SoundEvent.Invoke("Sword_" + _lastHitId);
            _character.WasAttackPressed = false;
            _inputVector = new Vector2(CnControls.CnInputManager.GetAxis("Horizontal"), CnControls.CnInputManager.GetAxis("Vertical"));
            // With horizontal input held, the opening swing dashes toward it with
            // DashActivation(0.2, ±2).
            if (_inputVector.x != 0)
                _character.DashActivation(.2f, Mathf.Sign(_inputVector.x) * 2f);
        }

        /// <summary>
        /// Restores run speed, resets the skeleton to its setup pose, clears track 5, then plays
        /// and applies the idle loop right away. It also clears the hitting-in-movement flag and
        /// the combo state.
        /// </summary>
        public override void DoBeforeLeaving()
        {
            _character.RunSpeed = _character.cachedRunSpeed;
            _character.AnimationSystem.skeleton.SetToSetupPose();
            _character.AnimationSystem.state.ClearTrack(5);
            _character.AnimationSystem.AnimationState.SetAnimation(0, "01_idle", true);
            _character.AnimationSystem.Update(Time.deltaTime);
            _character.IsHittingInMovement = false;
            ComboState = 0;
            _demandedTransition = false;
        }

        /// <summary>
        /// Receives whether the previous swing connected. A queued attack chains the next swing;
        /// with no attack queued, the fight ends through TryTransition.
        /// </summary>
        public override void SingleAction(bool hitted)
        {
            if (_character.WasAttackPressed)
            {
                _inputVector = new Vector2(CnControls.CnInputManager.GetAxis("Horizontal"), CnControls.CnInputManager.GetAxis("Vertical"));
                _lastHitTime = Time.time;
                if (hitted)
                {
                    ComboState++;
                }
                else
                {
                    ComboState = 0;
                }
                _character.WasAttackPressed = false;
                // Turns to face the input direction before the next swing.
                if (_inputVector.x > 0)
                    Utils.SetGlobalScale(_character.Transform, new Vector3(1f, 1f, 1));
                if (_inputVector.x < 0)
                    Utils.SetGlobalScale(_character.Transform, new Vector3(-1f, 1f, 1));
                _rotate = 0;
                // Hits cycle 1 → 2 → 3 → 1. Hit 3 plays only with no horizontal input; with input
                // it is replaced by hit 1 and the id resets to 1, so a moving combo alternates
                // hits 1 and 2.
                _lastHitId++;
                if (_lastHitId > 3)
                    _lastHitId = 1;
                string name;
                switch (_lastHitId)
                {
                    case 1:
                        name = "16_hit_1";
                        break;
                    case 2:
                        name = "17_hit_2";
                        break;
                    case 3:
                        if (_inputVector.x != 0)
                        {
                            name = "16_hit_1";
                            _lastHitId = 1;
                        }
                        else
                        {
                            name = "18_hit_3";
                        }
                        break;
                    default:
                        name = "16_hit_1";
                        break;
                }
                _character.SoundEvent.Invoke("Sword_" + _lastHitId);
                // The dash after hit 1 covers 2 units and after hit 2 covers 3. Hit 3 happens only
                // without input, so it never dashes.
                if (_inputVector.x != 0)
                    _character.DashActivation(0.2f, Mathf.Sign(_inputVector.x) * (_lastHitId == 1 ? 2f : 3f));
                _character.AnimationSystem.AnimationState.SetAnimation(0, name, false);
            }
            else
            {
                TryTransition();
            }
        }

        /// <summary>
        /// Sets the flag and runs Reason at once, so idle is requested right away instead of on the
        /// next Reason call.
        /// </summary>
        public override void TryTransition()
        {
            _demandedTransition = true;
            Reason();
        }
    }
}
