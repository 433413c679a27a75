/*
 * The final fight phase, entered below 1/3 HP. It has no outgoing transition, so it lasts until
 * death. It repeats the shared attack loop with platforms at PlatfromsSpeedState3.
 */
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.FSM;
using UnityEngine;

namespace Assets.Scripts.NPC
{
	public class WinterBossFightState3 : FSMState
	{
		private WinterBoss _boss;

		public WinterBossFightState3(WinterBoss boss)
		{
			_boss = boss;
			stateID = StateID.FightState3;
		}

		public override void Reason()
		{
			
		}

		public override void Act()
		{
			if (_boss.IsAttacking) return;
			if (Time.time - _boss.LastAttackTime > _boss.VulnarableDelay)
			{
				// Closes the damage window as the new attack begins. The eye bones switch to
				// Override for the attack.
				_boss.Vulnarable = false;
				foreach (var bone in _boss.EyeBones)
					bone.mode = Spine.Unity.SkeletonUtilityBone.Mode.Override;

				_boss.AnimationSystem.AnimationState.SetAnimation(0, _boss.Transform.position.x >
					FSMCharacterControl.Instance.Transform.position.x ? "aggro" : "aggro_left", false);
				_boss.IsAttacking = true;
			}
		}

		/// <summary>
		/// Resets the attack bookkeeping and eye constraints the same way as the earlier phases
		/// before raising the platform speed.
		/// </summary>
		public override void DoBeforeEntering()
		{
			foreach (var constraint in _boss.EyeConstraints)
				constraint.enabled = true;
			_boss.IsAttacking = false;
			_boss.LastAttackTime = Time.time;
			_boss.Vulnarable = false;
			_boss.Platforms.FlySpeed = _boss.PlatfromsSpeedState3;
			_boss.AnimationSystem.AnimationState.SetAnimation(0, "idle", true);
		}

		public override void DoBeforeLeaving()
		{
			
		}
	}
}
