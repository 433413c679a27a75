/*
 * First fight phase: whenever the boss is not attacking and more than DelayBetweenAttacks has
 * passed since its last attack, it hits the player's platform. Every third hit uses the vulnerable
 * variant.
 */
using Assets.Scripts.FSM;
using UnityEngine;

namespace Assets.Scripts.NPC
{
    public class DarkWoodBossFirstFightState : FSMState
    {
        private DarkWoodBoss _boss;
        
        
        
        public DarkWoodBossFirstFightState(DarkWoodBoss boss)
        {
            stateID = StateID.FightState1;
            _boss = boss;
        }

        public override void Reason()
        {
        }

        /// <summary>
        /// Counts hits since entering this state. Hits 3, 6, 9 and so on are vulnerable.
        /// </summary>
        private int _attackCount=0;
        
        public override void Act()
        {
            if (_boss.IsAttacking)
                return;
            
            if (Time.time - _boss.LastAttackTime>_boss.DelayBetweenAttacks)
            {
                _attackCount++;
                _boss.HitClosestPlatform(_attackCount%3==0);
            }
        }

        public override void DoBeforeEntering()
        {
            _boss.IsAttacking = false;
            _attackCount = 0;
        }

        public override void DoBeforeLeaving()
        {
        }
    }
}
