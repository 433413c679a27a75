/*
 * Walks the boss sideways toward PositionToReachTransform while the Afk state is current. Once it
 * is within 0.3 units, it closes DoorToClose, plays the reveal animation and, 1.333 seconds later,
 * asks for SawPlayer, which leads to the shooting state. Leaving the state saves the game.
 */
using Assets.Scripts.FSM;
using UnityEngine;

namespace Assets.Scripts.NPC
{
    public class VillageBossActivatedState : FSMState
    {
        private readonly Village_Boss_NPC _npc;

        public VillageBossActivatedState(Village_Boss_NPC npc)
        {
            _npc = npc;
            stateID = StateID.Afk;
        }

        public override void Reason()
        {
        }

        private float _startingTime;

        public override void Act()
        {
            _startingTime += Time.deltaTime;
            // Reason is empty, so this timer, which only runs after arrival, is the only way out
            // of the state.
            if (_stopping)
            {
                _stopTime += Time.deltaTime;
                if (_stopTime > 1.333f)
                {
                    _npc.SetTransition(Transition.SawPlayer);
                }
            }

            // The !_stopping test makes the arrival steps run once; on later frames control falls
            // through and the boss keeps easing toward the point.
            if (Vector2.Distance(_npc.PositionToReachTransform.position, _npc.Transform.position) < 0.3f && !_stopping)
            {
                _npc.DoorToClose.ActivateWithReverseAnimation();
                _stopping = true;
                _npc.CurrentlyOnRade = false;
                _npc.AnimationSystem.AnimationState.SetAnimation(1, "02b - Intro_Shooter_Reveal", false);
                return;
            }
            var dir = _npc.PositionToReachTransform.position - _npc.Transform.position;
            // Only x of the normalized direction is used, divided by 10; Move scales it by
            // RunSpeed, so with the default 4 a target straight to the right gives a goal speed of
            // 0.4.
            _npc.Move(dir.normalized.x / 10f);
        }
       
        public override void DoBeforeEntering()
        {
           _npc.AnimationSystem.AnimationState.SetAnimation(1,"02a - Intro_Drive_In", true);
        }
        public override void DoBeforeLeaving()
        {
            SaveLoadMenu.Instance.SaveGame(false);
        }

        private bool _stopping;
        private float _stopTime;
    }
}
