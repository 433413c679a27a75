/*
 * Holds the boss in a looping idle animation on track 0 until the player comes within 20 units,
 * then asks once for SawPlayer.
 */
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.FSM;
using UnityEngine;

namespace Assets.Scripts.NPC
{
    public class VillageBossIdleState : FSMState
    {
        private readonly Village_Boss_NPC _npc;
        public bool IsLoaded = true;
        public VillageBossIdleState(Village_Boss_NPC npc)
        {
            _npc = npc;
            stateID = StateID.Idle;
        }

        public override void Reason()
        {
            // IsLoaded is a one-shot latch: once cleared, this test stays false until other code
            // sets it back to true. Reason only runs from the host's Update while IsActive is set.
            if (Vector2.Distance(FSMCharacterControl.Instance.Transform.position, _npc.Transform.position) < 20 && IsLoaded)
            {
                IsLoaded = false;
                _npc.SetTransition(Transition.SawPlayer);
            }
        }

        public override void Act()
        {

        }

        public override void DoBeforeEntering()
        {
            _npc.AnimationSystem.AnimationState.SetAnimation(0, "01-Idle", true);
        }
        public override void DoBeforeLeaving()
        {

        }
    }
}
