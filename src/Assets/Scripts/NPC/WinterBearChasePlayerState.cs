/*
 * Chase behaviour for a WinterBear, run by its FSM each frame as Reason then Act. Reason hands off
 * with LostPlayer when the player gets too far away. Act turns the bear toward the player, walks
 * until within AttackDistance on the x axis, and then attacks. Starting an attack sets
 * npc.MovementBlocked, which makes both methods return at once. This state clears that flag only
 * in DoBeforeLeaving.
 */
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.FSM;
using UnityEngine;

namespace Assets.Scripts.NPC
{
    public class WinterBearChasePlayerState : FSMState
    {
        private WinterBear npc;
        private bool wasRunning, HitSequenceStarted;
        private float lostTime;
        private bool _wasAlarmed;

        public WinterBearChasePlayerState(WinterBear bear)
        {
            stateID = StateID.ChasingPlayer;
            npc = bear;
        }

        /// <summary>
        /// The player is lost when more than 10 units away in 2D, or more than 2 units above or
        /// below. For example, a player 5 units away and 1.5 higher keeps the chase going, while
        /// 2.5 higher ends it. The check is skipped while MovementBlocked is set, so an attack in
        /// progress never leaves the state.
        /// </summary>
        public override void Reason()
        {
            if (npc.MovementBlocked) return;
            if (Vector2.Distance(npc.Transform.position, FSMCharacterControl.Instance.Transform.position) > 10 ||
                Mathf.Abs(FSMCharacterControl.Instance.Transform.position.y - npc.Transform.position.y) > 2)
            {
                npc.SetTransition(Transition.LostPlayer);
            }
        }

        public override void Act()
        {
            if (npc.MovementBlocked) return;
            // The sign of scale.x is flipped only when the bear faces away from the player, so its
            // size is kept. A positive scale.x faces left.
            if (FSMCharacterControl.Instance.Transform.position.x < npc.Transform.position.x &&
                npc.Transform.localScale.x < 0)
                npc.Transform.localScale = new Vector3(-npc.Transform.localScale.x, npc.Transform.localScale.y,
                    npc.Transform.localScale.z);

            if (FSMCharacterControl.Instance.Transform.position.x > npc.Transform.position.x &&
                npc.Transform.localScale.x > 0)
                npc.Transform.localScale = new Vector3(-npc.Transform.localScale.x, npc.Transform.localScale.y,
                    npc.Transform.localScale.z);

            // Both y values are zeroed so that a height difference alone does not keep the bear
            // walking once it is level with the player.
            if (Vector2.Distance(
                    new Vector2(FSMCharacterControl.Instance.Transform.position.x, 0f), 
                    new Vector2(npc.Transform.position.x, 0f)) > npc.AttackDistance)
            {
                // The x part of the normalized direction gives the walk speed and sign. An offset
                // of (3, 4) gives 0.6, so the bear walks slower when the player is above or below
                // it.
                npc.Move((FSMCharacterControl.Instance.Transform.position - npc.Transform.position).normalized.x);
                // Probes the tile 0.3 below the collider's front-bottom corner (a positive scale.x
                // faces left); uint.MaxValue means no tile, so the bear stops at a ledge instead of
                // walking off.
                if (npc.Map.GetTileData(npc.Map.transform.InverseTransformPoint(
                        new Vector3(npc.Transform.localScale.x > 0 ? npc.Controller.CapsuleCollider.bounds.min.x : npc.Controller.CapsuleCollider.bounds.max.x,
                            npc.Controller.CapsuleCollider.bounds.min.y - 0.3f))) == uint.MaxValue)
                {
                    npc.SetTransition(Transition.LostPlayer);
                    return;
                }

                // The walk animation is set only when it is not already playing, so the loop is
                // not restarted every frame.
                if(!npc.AnimationSystem.AnimationName.Equals("walk")) npc.AnimationSystem.AnimationState.SetAnimation(0, "walk", true);
            }
            else
            {
                // An attack starts once DelayBetweenAgro has passed since LastAgroTime. Otherwise
                // the bear stands idle within range.
                if (Time.time - npc.LastAgroTime > npc.DelayBetweenAgro)
                {
                    npc.MovementBlocked = true;
                    npc.SoundEvent.Invoke("Attack", false);
                    npc.AnimationSystem.AnimationState.SetAnimation(0, "attack", false);
                }
                else if(!npc.AnimationSystem.AnimationName.Equals("idle")) npc.AnimationSystem.AnimationState.SetAnimation(0, "idle", true);
                
            }
            
        }

        /// <summary>
        /// Releases MovementBlocked so the next state does not inherit a frozen bear.
        /// </summary>
        public override void DoBeforeLeaving()
        {
            HitSequenceStarted = false;
            wasRunning = false;
            npc.MovementBlocked = false;
        }
        

        public override void DoBeforeEntering()
        {
        }
    }
}
