/*
 * Third fight phase: it runs the same six-step cycle as the second phase, but stops choosing
 * attacks once HitPoints reaches zero. Entering it darkens the arena through SetDark and shows the
 * lights mesh. While this state is current, DarkWoodBoss also plays each attack on
 * LightsAnimationSystem.
 */
using Assets.Scripts.FSM;
using UnityEngine;

namespace Assets.Scripts.NPC
{
    public class DarkWoodBossThirdFightState : FSMState
    {
        private DarkWoodBoss _boss;
        
        public DarkWoodBossThirdFightState(DarkWoodBoss boss)
        {
            stateID = StateID.FightState3;
            _boss = boss;
        }

        public override void Reason()
        {
        }

        private int _attacksCount;

        public override void Act()
        {
            // The HP check stops a new attack from starting after the killing hit, while the death
            // animation plays.
            if (_boss.IsAttacking || _boss.HitPoints <= 0)
                return;
            
            if (Time.time - _boss.LastAttackTime>_boss.DelayBetweenAttacks)
            {
                // Steps: 1 and 2 regular hit, 3 split, 4 regular hit, 5 spiders, and 6 vulnerable
                // hit with the counter reset.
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

        /// <summary>
        /// Clears IsAttacking and the counter so the cycle restarts at step one, then starts the
        /// darkness fade and turns on the lights renderer.
        /// </summary>
        public override void DoBeforeEntering()
        {
            _boss.IsAttacking = false;
            _boss.SetDark();
            _boss.LightsOnlyGameObject.GetComponent<MeshRenderer>().enabled = true;
            _attacksCount = 0;
        }

        public override void DoBeforeLeaving()
        {
        }
    }
}
