using Assets.Scripts.FSM;

namespace Assets.Scripts.NPC
{
    /// <summary>
    /// Reloading the turret: the shooting that follows (the boss's handler of the clip's end) is a
    /// new round of volleys. Above two thirds of the boss bar the volleys alone never lead to a
    /// ride, so the reload after them goes on to one, and with it to the rocket and its window.
    /// </summary>
    public class VillageBossReloadingState : FSMState
    {
        private readonly Village_Boss_NPC _npc;

        public VillageBossReloadingState(Village_Boss_NPC npc)
        {
            _npc = npc;
            stateID = StateID.VillageReloading;
        }

        public override void Reason()
        {
            if (_npc.RidesCount == 0 && UIController.Instance.BossHpIndicatorImage.fillAmount > 0.666f)
            {
                _npc.SetTransition(Transition.VillageRiding);
            }
        }

        public override void Act()
        {
            _npc.Move(0);
        }

        public override void DoBeforeEntering()
        {
            _npc.ShootCount = 0;
            _npc.WatchConstraint.CanRotate = true;
            _npc.AnimationSystem.AnimationState.SetAnimation(1, "04 - Reload", false);
        }
    }
}
