using Assets.Scripts.CharacterControlling;
using Assets.Scripts.FSM;
using UnityEngine;

namespace Assets.Scripts.NPC
{
    /// <summary>
    /// The bear stands and waits; a player within SightDistance and 2 units up or down starts the
    /// chase, when there is ground under the bear's front on the player's side (so a bear that
    /// stopped at a ledge stays there).
    /// </summary>
    public class WinterBearIdleState : FSMState
    {
        private const float SightDistance = 5f;

        private readonly WinterBear _bear;

        public WinterBearIdleState(WinterBear bear)
        {
            _bear = bear;
            stateID = StateID.Idle;
        }

        public override void Reason()
        {
            Vector3 player = FSMCharacterControl.Instance.Transform.position;
            Bounds body = _bear.Controller.CapsuleCollider.bounds;
            Vector3 front = new Vector3(player.x < _bear.Transform.position.x ? body.min.x : body.max.x, body.min.y - 0.3f);
            if (Vector2.Distance(player, _bear.Transform.position) < SightDistance && Mathf.Abs(player.y - _bear.Transform.position.y) <= 2
                && _bear.Map.GetTileData(_bear.Map.transform.InverseTransformPoint(front)) != uint.MaxValue)
            {
                _bear.SetTransition(Transition.SawPlayer);
            }
        }

        public override void Act()
        {
            _bear.Move(0);
        }

        public override void DoBeforeEntering()
        {
            _bear.AnimationSystem.AnimationState.SetAnimation(0, "idle", true);
        }
    }
}
