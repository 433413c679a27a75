/*
 * The second fight phase, entered when HP falls below 2/3. It runs the same attack loop as the
 * first phase, with the platforms flying at PlatfromsSpeedState2. It can move on only to
 * FightState3.
 */
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.FSM;
using UnityEngine;

namespace Assets.Scripts.NPC
{
	public class WinterBossFightState2 : FSMState
	{
		private WinterBoss _boss;

		public WinterBossFightState2(WinterBoss boss)
		{
			_boss = boss;
			stateID = StateID.FightState2;
		}

		public override void Reason()
		{
			
		}

		public override void Act()
		{
			// Waits while an attack cycle runs, then starts the next one after the damage window
			// of VulnarableDelay.
			if (_boss.IsAttacking) return;
			if (Time.time - _boss.LastAttackTime > _boss.VulnarableDelay)
			{
				_boss.Vulnarable = false;
				foreach (var bone in _boss.EyeBones)
					bone.mode = Spine.Unity.SkeletonUtilityBone.Mode.Override;

				_boss.AnimationSystem.AnimationState.SetAnimation(0, _boss.Transform.position.x >
					FSMCharacterControl.Instance.Transform.position.x ? "aggro" : "aggro_left", false);
				_boss.IsAttacking = true;
			}
		}

		/// <summary>
		/// Clears IsAttacking in case the phase changed mid-attack. It restarts LastAttackTime, so
		/// the first attack waits the full delay.
		/// </summary>
		public override void DoBeforeEntering()
		{
			foreach (var constraint in _boss.EyeConstraints)
				constraint.enabled = true;
			_boss.IsAttacking = false;
			_boss.LastAttackTime = Time.time;
			_boss.Vulnarable = false;
			_boss.Platforms.FlySpeed = _boss.PlatfromsSpeedState2;
			_boss.AnimationSystem.AnimationState.SetAnimation(0, "idle", true);
		}

		public override void DoBeforeLeaving()
		{
			
		}
	}
}
