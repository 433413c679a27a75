/*
 * Second fight phase: after each gap of DelayBetweenAttacks with no attack running, the boss takes
 * the next step of a repeating six-step cycle. Entry resets the counter to the first step.
 */
using Assets.Scripts.FSM;
using UnityEngine;

namespace Assets.Scripts.NPC
{
    public class DarkWoodBossSecondFightState : FSMState
    {
        private DarkWoodBoss _boss;
        
        public DarkWoodBossSecondFightState(DarkWoodBoss boss)
        {
            stateID = StateID.FightState2;
            _boss = boss;
        }

        public override void Reason()
        {
        }

        private int _attacksCount;

        /// <summary>
        /// The steps are: 1 and 2 regular hit, 3 split, 4 regular hit, 5 spiders, and 6 vulnerable
        /// hit. The counter returns to 0 at step 6, so the next call starts the cycle again.
        /// </summary>
        public override void Act()
        {
            if (_boss.IsAttacking)
                return;
            
            if (Time.time - _boss.LastAttackTime>_boss.DelayBetweenAttacks)
            {
                _attacksCount++;
                if (_attacksCount <= 2)
                {
                    _boss.HitClosestPlatform(false);
                }

                if (_attacksCount == 3)
                {
                    _boss.SplitClosestPlatform();
                }

                if (_attacksCount == 4)
                {
                    _boss.HitClosestPlatform(false);
                }

                if (_attacksCount == 5)
                {
                    _boss.ReleaseSpiders();
                }

                if (_attacksCount == 6)
                {
                    _attacksCount = 0;
                    _boss.HitClosestPlatform(true);
                }
            }
        }

        public override void DoBeforeEntering()
        {
            _boss.IsAttacking = false;
            _attacksCount = 0;
        }

        public override void DoBeforeLeaving()
        {
        }
    }
}
