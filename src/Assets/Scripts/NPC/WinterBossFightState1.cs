/*
 * The boss's first fight phase. On entry it re-enables the eye constraints, resets the attack
 * bookkeeping, sets the platform speed to PlatfromsSpeedState1 and idles. Act starts an "aggro"
 * attack once VulnarableDelay has passed since the last one.
 */
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.FSM;
using UnityEngine;

namespace Assets.Scripts.NPC
{
	public class WinterBossFightState1 : FSMState
	{
		private WinterBoss _boss;

		public WinterBossFightState1(WinterBoss boss)
		{
			_boss = boss;
			stateID = StateID.FightState1;
		}

		public override void Reason()
		{
			
		}

		public override void Act()
		{
			// IsAttacking stays set until "attack_eyes" completes in WinterBoss, so attacks never
			// overlap.
			if (_boss.IsAttacking) return;
			if (Time.time - _boss.LastAttackTime > _boss.VulnarableDelay)
			{
				_boss.Vulnarable = false;
				foreach (var bone in _boss.EyeBones)
					bone.mode = Spine.Unity.SkeletonUtilityBone.Mode.Override;

				// Chooses the animation by comparing x, so the boss faces the player.
				_boss.AnimationSystem.AnimationState.SetAnimation(0, _boss.Transform.position.x >
					FSMCharacterControl.Instance.Transform.position.x ? "aggro" : "aggro_left", false);
				_boss.IsAttacking = true;
			}
		}

		public override void DoBeforeEntering()
		{
			foreach (var constraint in _boss.EyeConstraints)
				constraint.enabled = true;
			_boss.IsAttacking = false;
			_boss.LastAttackTime = Time.time;
			_boss.Vulnarable = false;
			_boss.Platforms.FlySpeed = _boss.PlatfromsSpeedState1;
			_boss.AnimationSystem.AnimationState.SetAnimation(0, "idle", true);
		}

		public override void DoBeforeLeaving()
		{
			
		}
	}
}
