using Assets.Scripts.FSM;

namespace Assets.Scripts.NPC
{
    /// <summary>
    /// The big rocket. Its end opens the vulnerable window and the corn shower (the boss's own
    /// handler), after which the boss rides again.
    /// </summary>
    public class VillageBossRocketingState : FSMState
    {
        private readonly Village_Boss_NPC _npc;

        public VillageBossRocketingState(Village_Boss_NPC npc)
        {
            _npc = npc;
            stateID = StateID.VillageRocket;
        }

        public override void Reason()
        {
        }

        public override void Act()
        {
            _npc.Move(0);
        }

        public override void DoBeforeEntering()
        {
            _npc.RocketLaunched = false;
            _npc.AnimationSystem.AnimationState.SetAnimation(1, "08 - Big_Rocket", false);
        }
    }
}
