/*
 * Runs the turret phase, entered through SawPlayer, so its ID is ChasingPlayer. It only aims
 * WatchConstraint and starts the shooting animation. The shots and the choice of the next state
 * come from the Spine event handlers in Village_Boss_NPC.
 */
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.FSM;
using UnityEngine;

namespace Assets.Scripts.NPC
{
    public class VillageBossTurretShootingState : FSMState
    {
        private readonly Village_Boss_NPC _npc;

        public VillageBossTurretShootingState(Village_Boss_NPC npc)
        {
            _npc = npc;
            stateID = StateID.ChasingPlayer;
        }

        public override void Reason()
        {
            
        }

        public override void Act()
        {
        }

        private bool _onReload;
        private float _time;
        public override void DoBeforeEntering()
        {
            _onReload = false;
            _time = Time.time;
            _npc.WatchConstraint.IsActive = true;
            // MixDuration 0 starts the volley on track 1 without blending, and its start fires
            // HandleStartEvent, which places the splash.
            var entry = _npc.AnimationSystem.AnimationState.SetAnimation(1, "03 - Shooting", false);
            entry.AttachmentThreshold = 1;
            entry.MixDuration = 0;
            // Every entry into shooting zeroes RidesCount, which ActivateShower increments.
            _npc.RidesCount = 0;
        }
        public override void DoBeforeLeaving()
        {
            _npc.WatchConstraint.IsActive = false;
        }
    }
}
