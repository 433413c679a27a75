/*
 * The boss's state before Activate: on entry it loops the "idle" animation. Reason and Act do
 * nothing, and WinterBoss.Update does not call them before activation anyway.
 */
using Assets.Scripts.FSM;

namespace Assets.Scripts.NPC
{
	public class WinterBossIdleState : FSMState
	{
		private WinterBoss _boss;

		public WinterBossIdleState(WinterBoss boss)
		{
			stateID = StateID.Idle;
			_boss = boss;
		}

		public override void Reason()
		{

		}

		public override void Act()
		{
			
		}

		public override void DoBeforeEntering()
		{
			_boss.AnimationSystem.AnimationState.SetAnimation(0, "idle", true);
		}

		public override void DoBeforeLeaving()
		{
			
		}
	}
}
