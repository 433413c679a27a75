using Assets.Scripts.FSM;
using UnityEngine;

namespace Assets.Scripts.NPC
{
    /// <summary>
    /// The charge across the arena: the wind-up, the drive to the far side of the fight zone and
    /// the stop. A vulnerable window the corn shower left open ends here. Afterwards the first ride
    /// since the shooting began leads to the rocket; later ones to shooting again when the boss bar
    /// is below a third, else to a reload.
    /// </summary>
    public class VillageBossRidingState : FSMState
    {
        private const float StopMargin = 1f;

        private readonly Village_Boss_NPC _npc;
        private float _direction;
        private float _targetX;
        private bool _stopping;
        private Spine.TrackEntry _stop;

        public VillageBossRidingState(Village_Boss_NPC npc)
        {
            _npc = npc;
            stateID = StateID.VillageRiding;
        }

        public override void Reason()
        {
            if (_stop == null || !_stop.IsComplete)
            {
                return;
            }
            if (_npc.RidesCount == 0)
            {
                _npc.SetTransition(Transition.VillageRocket);
            }
            else if (UIController.Instance.BossHpIndicatorImage.fillAmount <= 0.333f)
            {
                _npc.SetTransition(Transition.SawPlayer);
            }
            else
            {
                _npc.SetTransition(Transition.VillageReloading);
            }
        }

        public override void Act()
        {
            // The drive starts when the wind-up has handed over to the charge loop.
            Spine.TrackEntry body = _npc.AnimationSystem.AnimationState.GetCurrent(1);
            bool charging = body != null && body.animation.name == "06 - Leroy_Jenkins";
            if (!charging || _stopping)
            {
                _npc.Move(0);
                return;
            }
            // A wall (the arena's closed door) may stop the charge short of the far side.
            bool blocked = _direction > 0 ? _npc.Controller.collisionState.right : _npc.Controller.collisionState.left;
            if ((_targetX - _npc.Transform.position.x) * _direction <= 0 || blocked)
            {
                _stopping = true;
                _npc.CurrentlyOnRade = false;
                _stop = _npc.AnimationSystem.AnimationState.SetAnimation(1, "07 - Leroy_Jenkins_stop", false);
                _npc.Move(0);
                return;
            }
            _npc.Move(_direction);
        }

        public override void DoBeforeEntering()
        {
            if (_npc.Vulnarable)
            {
                _npc.MakeInvulnerable();
            }
            _stopping = false;
            _stop = null;
            Bounds zone = _npc.FightZone.Bounds;
            _direction = _npc.Transform.position.x < zone.center.x ? 1f : -1f;
            _targetX = _direction > 0 ? zone.max.x - StopMargin : zone.min.x + StopMargin;
            _npc.AnimationSystem.AnimationState.SetAnimation(1, "05 - Leroy_Jenkins_prepare", false);
        }

        public override void DoBeforeLeaving()
        {
            _npc.CurrentlyOnRade = false;
        }
    }
}
