/*
 * Four FSM states drive a large golem NPC: idle, walking a path of points, chasing and attacking
 * the player, and taking damage. The idle and walk states run the same sight check: the player
 * must be within 5 units, at roughly the golem's height, and not hidden behind "Map" layer
 * geometry. When it passes, they turn the golem toward the player and fire SawPlayer. The chase
 * state closes in until the player is within 3 horizontal units, then attacks and locks movement.
 * The damaged state applies LastDmg once on entry and plays either a hit or a death. All the
 * states share the golem's currentPoint, localScale facing, RunSpeed and MovementBlocked.
 */
using UnityEngine;
using Assets.Scripts.FSM;
using Assets.Scripts.CharacterControlling;

namespace Assets.Scripts.NPC
{
    public class WastelandGolemLargeIdleState : FSMState
    {
        //--------------------------------------------------------------------------
        private Wasteland_Golem_Large _golem;
        private float _time;
        /// <summary>
        /// Set to a random 3 to 10 seconds each time the state is entered; _time counts up toward
        /// it with frame deltas.
        /// </summary>
        private float _toWalkTime;

        //--------------------------------------------------------------------------
        public WastelandGolemLargeIdleState(Wasteland_Golem_Large golem)
        {
            _golem = golem;
            stateID = StateID.Idle;
        }

        //--------------------------------------------------------------------------
        public override void Reason()
        {
            _time += Time.deltaTime;
            // Firing Move does not return, so the sight check below still runs in the same frame
            // and may also request SawPlayer.
            if (_time >= _toWalkTime)
            {
                _golem.SetTransition(Transition.Move);
            }

            // The player's position is lowered by 1.4 and must fall within 0.5 of the golem's y.
            // For example, with the golem at y = 0 the player must be between y = 0.9 and y = 1.9,
            // and also less than 5 units away.
            if (FSMCharacterControl.Instance.Transform.position.y - 1.4f > _golem.ThisTransform.position.y - 0.5f &&
                FSMCharacterControl.Instance.Transform.position.y - 1.4f < _golem.ThisTransform.position.y + 0.5f &&
                Vector2.Distance(_golem.ThisTransform.position, FSMCharacterControl.Instance.Transform.position) < 5.0f)
            {
                // Builds a bitmask with only the "Map" layer bit set, so the ray below ignores
                // every other layer.
                LayerMask mask = 1 << LayerMask.NameToLayer("Map");

                Vector2 direction;
                // The ray is purely horizontal, pointing toward the player's side; its length is
                // passed separately below.
                if(FSMCharacterControl.Instance.Transform.position.x < _golem.ThisTransform.position.x)
                {
                    direction = Vector2.left * Vector2.Distance((Vector2)FSMCharacterControl.Instance.Transform.position, (Vector2)_golem.ThisTransform.position);
                }
                else
                {
                    direction = Vector2.right * Vector2.Distance((Vector2)FSMCharacterControl.Instance.Transform.position, (Vector2)_golem.ThisTransform.position);
                }

                // Casts from 1.4 units above the golem, with a length equal to the full distance
                // to the player. Any Map hit in that span counts as blocked view, and the method
                // returns with no SawPlayer.
                RaycastHit2D blocked = Physics2D.Raycast((Vector2)(_golem.ThisTransform.position + Vector3.up * 1.4f), direction, Vector2.Distance((Vector2)FSMCharacterControl.Instance.Transform.position, (Vector2)_golem.ThisTransform.position), (int)mask);
                if (blocked)
                {
                    return;
                }

                // A positive localScale.x is treated as facing left, so the sprite is flipped when
                // the player is on the side the golem faces away from.
                if ((FSMCharacterControl.Instance.Transform.position.x > _golem.ThisTransform.position.x && _golem.ThisTransform.localScale.x > 0) || (FSMCharacterControl.Instance.Transform.position.x < _golem.ThisTransform.position.x && _golem.ThisTransform.localScale.x < 0))
                {
                    _golem.ThisTransform.localScale = new Vector3(_golem.ThisTransform.localScale.x * -1, _golem.ThisTransform.localScale.y, _golem.ThisTransform.localScale.z);
                    // Advances the patrol target with wrap-around, as the walk state does when it
                    // turns at a point.
                    _golem.currentPoint++;
                    if (_golem.currentPoint >= _golem.path.Length)
                    {
                        _golem.currentPoint = 0;
                    }
                }
                _golem.SetTransition(Transition.SawPlayer);
            }

        }

        //--------------------------------------------------------------------------
        public override void Act()
        {
            // Each idle frame passes zero to Move.
            _golem.Move(0);
        }

        //--------------------------------------------------------------------------
        public override void DoBeforeEntering()
        {
            _time = 0;
            // Float Random.Range here can return any value from 3 to 10.
            _toWalkTime = Random.Range(3f, 10f);
            _golem.AnimationSystem.AnimationState.SetAnimation(0, "idle", true);
        }

        //--------------------------------------------------------------------------
        public override void DoBeforeLeaving()
        {
        }

    }

    public class WastelandGolemLargeWalkState : FSMState
    {
        //--------------------------------------------------------------------------
        private Wasteland_Golem_Large _golem;

        //--------------------------------------------------------------------------
        public WastelandGolemLargeWalkState(Wasteland_Golem_Large golem)
        {
            _golem = golem;
            stateID = StateID.FollowingPath;
        }

        //--------------------------------------------------------------------------
        public override void Reason()
        {
            // This is the same height, distance and line-of-sight test as in the idle state. Any
            // change to one copy needs the same change in the other.
            if (FSMCharacterControl.Instance.Transform.position.y - 1.4f > _golem.ThisTransform.position.y - 0.5f &&
                FSMCharacterControl.Instance.Transform.position.y - 1.4f < _golem.ThisTransform.position.y + 0.5f &&
                Vector2.Distance(_golem.ThisTransform.position, FSMCharacterControl.Instance.Transform.position) < 5.0f)
            {
                LayerMask mask = 1 << LayerMask.NameToLayer("Map");

                Vector2 direction;
                if (FSMCharacterControl.Instance.Transform.position.x < _golem.ThisTransform.position.x)
                {
                    direction = Vector2.left * Vector2.Distance((Vector2)FSMCharacterControl.Instance.Transform.position, (Vector2)_golem.ThisTransform.position);
                }
                else
                {
                    direction = Vector2.right * Vector2.Distance((Vector2)FSMCharacterControl.Instance.Transform.position, (Vector2)_golem.ThisTransform.position);
                }

                RaycastHit2D blocked = Physics2D.Raycast((Vector2)(_golem.ThisTransform.position + Vector3.up * 1.4f), direction, Vector2.Distance((Vector2)FSMCharacterControl.Instance.Transform.position, (Vector2)_golem.ThisTransform.position), (int)mask);
                if (blocked)
                {
                    return;
                }

                if ((FSMCharacterControl.Instance.Transform.position.x > _golem.ThisTransform.position.x && _golem.ThisTransform.localScale.x > 0) || (FSMCharacterControl.Instance.Transform.position.x < _golem.ThisTransform.position.x && _golem.ThisTransform.localScale.x < 0))
                {
                    _golem.ThisTransform.localScale = new Vector3(_golem.ThisTransform.localScale.x * -1, _golem.ThisTransform.localScale.y, _golem.ThisTransform.localScale.z);
                    _golem.currentPoint++;
                    if (_golem.currentPoint >= _golem.path.Length)
                    {
                        _golem.currentPoint = 0;
                    }
                }
                _golem.SetTransition(Transition.SawPlayer);
            }
        }

        //--------------------------------------------------------------------------
        public override void Act()
        {
            // Only direction.x drives movement, but the 1-unit arrival test below uses the full 3D
            // offset.
            Vector3 direction = _golem.path[_golem.currentPoint] - _golem.ThisTransform.position;
            // On arrival within 1 unit, the target moves to the next point, wrapping to 0, and the
            // sprite is flipped. Note that z scale is forced to 1 here.
            if (direction.magnitude < 1)
            {
                _golem.currentPoint++;
                if (_golem.currentPoint >= _golem.path.Length)
                {
                    _golem.currentPoint = 0;
                }

                _golem.ThisTransform.localScale = new Vector3(-1.0f * _golem.ThisTransform.localScale.x, _golem.ThisTransform.localScale.y, 1);
            }
            // Mathf.Sign returns 1 for zero, so an exact x match still moves the golem right.
            _golem.Move(Mathf.Sign(direction.x));
        }

        //--------------------------------------------------------------------------
        public override void DoBeforeEntering()
        {
            _golem.AnimationSystem.AnimationState.SetAnimation(0, "walk", true);
        }

        //--------------------------------------------------------------------------
        public override void DoBeforeLeaving()
        {
        }
    }

    public class WastelandGolemLargeChaseState : FSMState
    {
        //--------------------------------------------------------------------------
        private float _watchDistance = 5f;
        private Wasteland_Golem_Large _golem;
        private bool HitSequenceStarted;
        float lostTime;

        //--------------------------------------------------------------------------
        public WastelandGolemLargeChaseState(Wasteland_Golem_Large golem)
        {
            stateID = StateID.ChasingPlayer;
            _golem = golem;
        }

        //--------------------------------------------------------------------------
        public override void Reason()
        {
            // LostPlayer fires beyond 10 units of 2D distance or beyond 2 units of height
            // difference. For example, a player 3 units away but 2.5 units higher is lost.
            if (Vector2.Distance(_golem.ThisTransform.position, FSMCharacterControl.Instance.Transform.position) > 10.0f || Mathf.Abs(FSMCharacterControl.Instance.Transform.position.y - _golem.ThisTransform.position.y) > 2)
            {
                _golem.SetTransition(Transition.LostPlayer);
            }
        }

        //--------------------------------------------------------------------------
        public override void Act()
        {
            // Once an attack starts, MovementBlocked stays true, and Act does nothing until it is
            // cleared. Within this file, only DoBeforeEntering clears it.
            if(_golem.MovementBlocked)
            {
                return;
            }

            // This flips the opposite way from the idle and walk checks, so the golem faces the
            // player: negative scale with the player on the left flips to positive, which faces
            // left.
            if (FSMCharacterControl.Instance.Transform.position.x < _golem.ThisTransform.position.x && _golem.ThisTransform.localScale.x < 0)
            {
                _golem.ThisTransform.localScale = new Vector3(-_golem.ThisTransform.localScale.x, _golem.ThisTransform.localScale.y, _golem.ThisTransform.localScale.z);
            }
            if (FSMCharacterControl.Instance.Transform.position.x > _golem.ThisTransform.position.x && _golem.ThisTransform.localScale.x > 0)
            {
                _golem.ThisTransform.localScale = new Vector3(-_golem.ThisTransform.localScale.x, _golem.ThisTransform.localScale.y, _golem.ThisTransform.localScale.z);
            }

            // Compares x only, so height difference does not keep the golem running.
            if (Vector2.Distance(new Vector2(FSMCharacterControl.Instance.Transform.position.x, 0), new Vector2(_golem.ThisTransform.position.x, 0)) > 3)
            {
                // The x of the normalized full offset is less than 1 when the player is higher or
                // lower. For example, an offset of (4, 3) gives a speed factor of 0.8.
                _golem.Move((FSMCharacterControl.Instance.Transform.position - _golem.ThisTransform.position).normalized.x);

                // Setting the looping run animation every frame would restart it, so it is set
                // only when something else is playing.
                if(_golem.AnimationSystem.AnimationName != "run")
                {
                    //play run animation
                    _golem.AnimationSystem.AnimationState.SetAnimation(0, "run", true);
                }

            }
            else
            {
                // On a slope steeper than 5 degrees either way, the golem always uses attack_1.
                if (_golem.Controller.collisionState.slopeAngle < -5 || _golem.Controller.collisionState.slopeAngle > 5)
                {
                    _golem.AnimationSystem.AnimationState.SetAnimation(0, "attack_1", false);
                    _golem.SoundEvent.Invoke("Attack_", true, 1, 2);
                }
                else
                {
                    //play attack animation
                    int attackIndex = Random.Range(1, 3);

                    if (attackIndex == 1) //play "attack_1" animation and sound
                    {
                        _golem.SoundEvent.Invoke("Attack_", true, 1, 2);
                    }
                    else //play "attack_2" animation and sound
                    {
                        _golem.SoundEvent.Invoke("Attack_Fists", false, 0, 0);
                    }
                    _golem.AnimationSystem.AnimationState.SetAnimation(0, "attack_" + attackIndex, false);
                }

                // This locks Act until movement is unblocked and arms the damage parts for the
                // swing.
                _golem.MovementBlocked = true;
                foreach (var part in _golem.DamageParts)
                {
                    part.SetActive();
                }
            }
        }

        //--------------------------------------------------------------------------
        public override void DoBeforeLeaving()
        {
            // Halving undoes the doubling done on entry. Both halves must stay paired, or RunSpeed
            // drifts each time the golem enters and leaves the chase.
            _golem.RunSpeed /= 2;
            foreach (var part in _golem.DamageParts)
            {
                part.SetInactive();
            }
            HitSequenceStarted = true;
        }

        //--------------------------------------------------------------------------
        public override void DoBeforeEntering()
        {
            _golem.MovementBlocked = false;
            _golem.RunSpeed *= 2;
        }
    }

    public class WastelandGolemLargeDamagedState : FSMState
    {
        //--------------------------------------------------------------------------
        private Wasteland_Golem_Large _golem;
        private float _time;

        //--------------------------------------------------------------------------
        public WastelandGolemLargeDamagedState(Wasteland_Golem_Large golem)
        {
            _golem = golem;
            stateID = StateID.Dmg;
        }

        //--------------------------------------------------------------------------
        public override void Reason()
        {
            // Waits 0.3 seconds after entry before requesting SawPlayer. A dead golem never
            // requests a transition, so it stays in this state.
            if (Time.time - _time > .3f && _golem.IS_ALIVE)
            {
                _golem.SetTransition(Transition.SawPlayer);
            }
        }

        //--------------------------------------------------------------------------
        public override void Act()
        {
        }

        //--------------------------------------------------------------------------
        public override void DoBeforeEntering()
        {
            // Damage is applied once per entry into this state, so each hit must re-enter it.
            _golem.HitPoints -= _golem.LastDmg;
            if (_golem.HitPoints > 0)
            {
                CameraFollowSquare.Instance.ShakeOnNpcHit();
                _golem.AnimationSystem.AnimationState.SetAnimation(0, "hit", false);
                _golem.SoundEvent.Invoke("Damage_", true, 1, 4);

            }
            else
            {
                // Death path: the golem is marked dead, the shield object is destroyed, the death
                // sound plays, and the golem is made non-interactive below.
                CameraFollowSquare.Instance.ShakeOnNpcDeath();
                FSMCharacterControl.Instance.MicroDelay();
                _golem.IS_ALIVE = false;
                GameObject.Destroy(_golem.ShieldGameObject);
                _golem.Death();
                _golem.SoundEvent.Invoke("Death", false, 0, 0);

                // Disabling every Collider2D on the golem stops further hits from reaching it.
                foreach (var collider in _golem.GetComponents<Collider2D>())
                {
                    collider.enabled = false;
                }
                foreach (var part in _golem.DamageParts)
                {
                    // Untagging and disabling the damage parts stops them from counting as damage
                    // sources after death.
                    part.tag = "Untagged";
                    part.enabled = false;
                }
            }
            // Records the entry time that Reason measures the 0.3 second delay from.
            _time = Time.time;
        }

        //--------------------------------------------------------------------------
        public override void DoBeforeLeaving()
        {
        }
    }
}
