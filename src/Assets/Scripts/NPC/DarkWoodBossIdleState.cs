/*
 * Waiting state used before the fight: it does nothing per frame and, on entry, loops the boss's
 * idle animation on track 0.
 */
using Assets.Scripts.FSM;

namespace Assets.Scripts.NPC
{
    public class DarkWoodBossIdleState : FSMState
    {
        private DarkWoodBoss _boss;
        public DarkWoodBossIdleState(DarkWoodBoss boss)
        {
            stateID = StateID.Idle;
            _boss = boss;
        }

        public override void Reason()
        {
        }

        public override void Act()
        {
        }

        public override void DoBeforeEntering()
        {
            _boss.AnimationSystem.AnimationState.SetAnimation(0, "idle", loop: true);
            
        }

        public override void DoBeforeLeaving()
        {
        }
    }
}
