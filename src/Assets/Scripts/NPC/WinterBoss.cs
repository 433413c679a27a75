/*
 * A floating boss with a four-state FSM and an attack cycle driven by Spine animation events.
 * Start stores the rest position and maximum HP, builds the FSM, subscribes to animation events
 * and starts the figure-eight levitation. Activate begins the fight, and the fight states then
 * start an "aggro" animation. Its completion picks the platform nearest the player and plays
 * "attack_eyes". That animation's laser events run LasersFollower against that platform, and its
 * completion opens a damage window of VulnarableDelay seconds. Hits in that window lower
 * HitPoints, move the FSM to later phases at 2/3 and 1/3 of maximum, and at zero start the sinking
 * Death sequence that ends in a win.
 */
using System.Collections;

namespace Assets.Scripts.NPC
{
	using UnityEngine;
	using Spine.Unity;
	using Spine;
	using FSM;
	using CharacterControlling;
	using Enums;
	using System;

	public class WinterBoss : NPC
	{


		[SerializeField] private bool _canBounce;

		public override bool CanBounce => _canBounce;

		[SerializeField] private int _damage;
		[SerializeField] private NPCtype _type;
		[SerializeField] private int _hitPoints;

		private bool _activated;

		[HideInInspector] public override GameObject Object => gameObject;

		public SkeletonAnimation AnimationSystem;

		public Transform Transform;

		[HideInInspector] public float LastAttackTime;
		[HideInInspector] public bool IsAttacking;
		public WinterBossPlatformsFly Platforms;
		public float VulnarableDelay = 2f;

		public float PlatfromsSpeedState1 = 2f;
		public float PlatfromsSpeedState2 = 3f;
		public float PlatfromsSpeedState3 = 4f;

		public SkeletonUtilityBone[] EyeBones;
		public Spine.Unity.Modules.SkeletonUtilityEyeConstraint[] EyeConstraints;

		public Laser[] Lasers;
		public Material[] BossMaterials;

		/// <summary>
		/// Captured from the inspector HitPoints in Start and used as the denominator for the phase
		/// thresholds.
		/// </summary>
		private int _maximumHP;
		/// <summary>
		/// The centre of the levitation path, recorded in Start.
		/// </summary>
		private Vector3 _initialPosition;


		/// <summary>
		/// Set true when "attack_eyes" completes and false when the next attack starts or the boss
		/// dies. ApplyDamageWithDelay ignores hits while it is false.
		/// </summary>
		[HideInInspector] public bool Vulnarable;
		/// <summary>
		/// Index into Platforms.PlatformTransforms chosen when "aggro" completes and read by
		/// LasersFollower when the lasers switch on.
		/// </summary>
		[HideInInspector] public int PlatformToHitIn;

		/// <summary>
		/// Added to the target platform's position as each laser's aim point: Lasers[1] uses the
		/// first offset and Lasers[0] the second.
		/// </summary>
		private readonly Vector3 _firstOffsetFromPlatform = new Vector3(1.5f, 1f);
		private readonly Vector3 _secondOffsetFromPlatform = new Vector3(4.5f, 1f);

		private SoundAdditionalEvent _soundEvent;

		/// <summary>
		/// The instance is created lazily, but Initialize runs with this gameObject on every read.
		/// </summary>
		public SoundAdditionalEvent SoundEvent
		{
			get
			{
				if (_soundEvent == null)
					_soundEvent = new SoundAdditionalEvent();
				_soundEvent.Initialize(gameObject);
				return _soundEvent;
			}
		}

		private SoundLoopAdditionalEvent _soundLoopEvent;

		public SoundLoopAdditionalEvent SoundLoopEvent
		{
			get
			{
				if (_soundLoopEvent == null)
					_soundLoopEvent = new SoundLoopAdditionalEvent();
				_soundLoopEvent.Initialize(gameObject);
				return _soundLoopEvent;
			}
		}

		private FSMSystem fsm;

		public OnBossDied OnBossDiedDelegate;

		public override int Damage
		{
			get { return _damage; }
			set { _damage = value; }
		}

		public override NPCtype Type
		{
			get { return _type; }
			set { _type = value; }
		}

		public override float LastDamageTime { get; set; }

		public override int HitPoints
		{
			get { return _hitPoints; }
			set { _hitPoints = value; }
		}

		/// <summary>
		/// Transitions are ignored once HitPoints is zero or below, so no state entry can replace
		/// the death animation.
		/// </summary>
		public override void SetTransition(Transition t)
		{
			if (HitPoints > 0)
				fsm.PerformTransition(t);
		}

		public override void MoveFromPlayerRunHit(Vector3 vel)
		{
		}

		private float _lastDamageTime;
		private bool _firstCheckpointReached;
		private bool _secondCheckpointReached;

		/// <summary>
		/// Accepts a hit only inside the damage window and at least 0.4 s after the last accepted
		/// one. With a maximum of 30, a hit to 19 gives 0.633 and enters FightState2. A hit to 9
		/// gives 0.3 and enters FightState3. One large hit can cross both checks and request both
		/// transitions in order.
		/// </summary>
		public override void ApplyDamageWithDelay(int dmg, float delay)
		{
			if (Time.time - _lastDamageTime < 0.4f || !Vulnarable) return;
			AnimationSystem.AnimationState.SetAnimation(0, "hit", false);
			SoundEvent.Invoke("Hurt_", true, 1, 4);
			HitPoints -= dmg;
			_lastDamageTime = Time.time;
			UIController.Instance.UpdateBossHpIndicator();
			StartCoroutine(Whitey(0.33f));
			if (HitPoints <= 0)
			{
				Vulnarable = false;
				if (OnBossDiedDelegate != null) OnBossDiedDelegate();
				AnimationSystem.AnimationState.SetAnimation(0, "death", true);
				SoundEvent.Invoke("Death", false);
				// Set on the boss's death, just before the sinking sequence starts.
				GALRORENCheater.immortality = true;
				StartCoroutine(Death());
				Platforms.SetSlowy();
				return;
			}

			// Adding 0f forces floating-point division. Integer division would give 0 for any HP
			// below the maximum.
			if (!_firstCheckpointReached && (HitPoints + 0f) / _maximumHP < 0.666f)
			{
				_firstCheckpointReached = true;
				SetTransition(Transition.FightState2);
			}

			if (!_secondCheckpointReached && (HitPoints + 0f) / _maximumHP < 0.333f)
			{
				_secondCheckpointReached = true;
				SetTransition(Transition.FightState3);
			}
		}

		/// <summary>
		/// Locks settings input, then sinks the boss at 3 units per second until y is at or below
		/// -25, and then calls Win.
		/// </summary>
		private IEnumerator Death()
		{
			UIGamepadController.Instance.lockSettingsInput = true;
			while (Transform.position.y > -25)
			{
				Transform.position += Vector3.down * Time.deltaTime * 3f;
				yield return new WaitForEndOfFrame();
			}

			UIController.Instance.Win();
		}

		private bool _whitey;

		/// <summary>
		/// Fades every slot's dark colour from white to black over the given time. For a time of
		/// 0.33, the dark colour is 0.5 at t = 0.165. While it runs, _whitey keeps VulnarableBlink
		/// from tinting over the flash.
		/// </summary>
		private IEnumerator Whitey(float time)
		{
			_whitey = true;
			for (float t = 0; t < time; t += Time.deltaTime)
			{
				var col = new Color(1f - t / time, 1f - t / time, 1f - t / time, 1f);
				foreach (var slot in AnimationSystem.skeleton.Slots)
				{
					slot.r = 1f;
					slot.g = 1f;
					slot.b = 1f;
					slot.r2 = col.r;
					slot.g2 = col.g;
					slot.b2 = col.b;
				}

				yield return new WaitForEndOfFrame();
			}

			var black = new Color(0f, 0f, 0f, 1f);
			foreach (var slot in AnimationSystem.skeleton.Slots)
			{
				slot.r2 = black.r;
				slot.g2 = black.g;
				slot.b2 = black.b;
			}

			_whitey = false;
		}

		/// <summary>
		/// HitPoints is read into _maximumHP before any damage can arrive. The animation handlers
		/// must be attached here, because the whole attack cycle depends on them.
		/// </summary>
		private void Start()
		{
			_initialPosition = Transform.position;
			_maximumHP = HitPoints;
			MakeFSM();
			foreach (var bone in EyeBones) bone.mode = SkeletonUtilityBone.Mode.Follow;
			AnimationSystem.state.Event += HandleAnimationEvent;
			AnimationSystem.state.Complete += HandleCompleteEvent;
			AnimationSystem.state.Interrupt += HandleInterruptEvent;
			AnimationSystem.state.Start += HandleStartEvent;
			StartCoroutine(Levitation(1f));
		}

		/// <summary>
		/// The FSM runs only after Activate and while HP is positive, with Reason before Act each
		/// frame.
		/// </summary>
		private void Update()
		{
			if (_activated && HitPoints > 0)
			{
				fsm.CurrentState.Reason();
				fsm.CurrentState.Act();
			}
		}

		/// <summary>
		/// Detaches the boss from its parent and enters FightState1 from Idle. It records the
		/// player's current position as the respawn point and saves with both flag values.
		/// </summary>
		public void Activate()
		{
			_activated = true;
			UIController.Instance.SetBossHpView(this);
			Transform.SetParent(null);
			SetTransition(Transition.FightState1);
			FSMCharacterControl.Instance.StartPosition = FSMCharacterControl.Instance.Transform.position;
			SaveLoadMenu.Instance.SaveGame(false);
			SaveLoadMenu.Instance.SaveGame(true);
		}

		/// <summary>
		/// Contains also matches the "_left" variants, so "aggro_left" plays the same sound as
		/// "aggro".
		/// </summary>
		private void HandleStartEvent(TrackEntry entry)
		{
			if (entry.animation.name.Contains("aggro"))
			{
				SoundEvent.Invoke("Jaws", false);
			}
			else if (entry.animation.name.Contains("attack_eyes"))
			{
				SoundEvent.Invoke("Laser", false);
			}
			else if (entry.animation.name.Contains("idle"))
			{
				SoundEvent.Invoke("Laugh", false);
			}
		}

		[SpineEvent] private const string LaserActivateEventName = "laser_active";
		[SpineEvent] private const string LaserInactiveEventName = "laser_inactive";

		private bool _lasersActive;

		/// <summary>
		/// The laser_active event starts one LasersFollower coroutine. laser_inactive ends its loop
		/// by clearing the flag.
		/// </summary>
		private void HandleAnimationEvent(TrackEntry entry, Spine.Event e)
		{
			if (e.data.name.Equals(LaserActivateEventName))
			{
				_lasersActive = true;
				StartCoroutine(LasersFollower());
			}
			else if (e.data.name.Equals(LaserInactiveEventName))
			{
				_lasersActive = false;
			}
		}

		/// <summary>
		/// Completing "aggro" plays the eye attack facing the player, picks the target platform and
		/// disables the eye constraints. Completing "attack_eyes" opens the damage window, clears
		/// IsAttacking and stamps LastAttackTime. That lets the fight state start the next attack
		/// after VulnarableDelay. It also returns the eye bones to Follow. Anything finishing on
		/// track 2 is cleared.
		/// </summary>
		private void HandleCompleteEvent(TrackEntry entry)
		{
			if (entry.animation.name.Contains("aggro"))
			{
				AnimationSystem.AnimationState.SetAnimation(0,
					Transform.position.x > FSMCharacterControl.Instance.Transform.position.x
						? "attack_eyes"
						: "attack_eyes_left", false);
				// The platform whose point offset by (3.25, 1) is nearest the player is the target.
				var closest = 100500f;
				for (var i = 0; i < Platforms.PlatformTransforms.Length; i++)
				{
					if (Vector2.Distance(Platforms.PlatformTransforms[i].position + new Vector3(3.25f, 1f),
						FSMCharacterControl.Instance.Transform.position) < closest)
					{
						closest = Vector2.Distance(Platforms.PlatformTransforms[i].position + new Vector3(3.25f, 1f),
							FSMCharacterControl.Instance.Transform.position);
						PlatformToHitIn = i;
					}
				}

				foreach (var constraint in EyeConstraints)
					constraint.enabled = false;
			}
			else if (entry.animation.name.Contains("attack_eyes"))
			{
				Vulnarable = true;
				StartCoroutine(VulnarableBlink());
				IsAttacking = false;
				LastAttackTime = Time.time;
				AnimationSystem.AnimationState.SetAnimation(0, "idle", true);
				foreach (var bone in EyeBones)
					bone.mode = SkeletonUtilityBone.Mode.Follow;
				foreach (var constraint in EyeConstraints)
					constraint.enabled = true;
			}
			else if (entry.trackIndex == 2)
			{
				AnimationSystem.state.ClearTrack(2);
			}
		}

		/// <summary>
		/// Track 2 is cleared on interruption as well as on completion, so it never keeps a stale
		/// entry.
		/// </summary>
		private void HandleInterruptEvent(TrackEntry entry)
		{
			if (entry.trackIndex == 2)
			{
				AnimationSystem.state.ClearTrack(2);
			}
		}

		/// <summary>
		/// Phases only move forward: Idle to FightState1 to FightState2 to FightState3, with no way
		/// back. Each fight state also lists a transition to its own ID, which CheckpointActivation
		/// requests for the current phase.
		/// </summary>
		private void MakeFSM()
		{
			var idleState = new WinterBossIdleState(this);
			idleState.AddTransition(Transition.Idle, StateID.Idle);
			idleState.AddTransition(Transition.FightState1, StateID.FightState1);

			var fightState1 = new WinterBossFightState1(this);
			fightState1.AddTransition(Transition.FightState1, StateID.FightState1);
			fightState1.AddTransition(Transition.FightState2, StateID.FightState2);

			var fightState2 = new WinterBossFightState2(this);
			fightState2.AddTransition(Transition.FightState2, StateID.FightState2);
			fightState2.AddTransition(Transition.FightState3, StateID.FightState3);

			var fightState3 = new WinterBossFightState3(this);
			fightState3.AddTransition(Transition.FightState3, StateID.FightState3);

			fsm = new FSMSystem();
			fsm.AddState(idleState);
			fsm.AddState(fightState1);
			fsm.AddState(fightState2);
			fsm.AddState(fightState3);
		}

		/// <summary>
		/// Traces a lemniscate of Bernoulli, x = √2·a·cos t/(sin²t+1) and y = x·sin t, around
		/// _initialPosition. At t = 0 the offset is (1.414, 0), and at t = π/2 it is (0, 0). The
		/// loop stops when HP reaches zero, so it no longer overwrites the position that Death
		/// moves.
		/// </summary>
		private IEnumerator Levitation(float a)
		{
			while (gameObject.activeSelf && HitPoints > 0)
			{
				var t = Time.time;
				var offset = new Vector3(1.414f * a * Mathf.Cos(t) / (Mathf.Sin(t) * Mathf.Sin(t) + 1),
					1.414f * a * Mathf.Cos(t) * Mathf.Sin(t) / (Mathf.Sin(t) * Mathf.Sin(t) + 1));
				Transform.position = _initialPosition + offset;

				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// Does nothing before Activate. Otherwise it places the player 3.2 units right of and 2.6
		/// units above the highest platform, on z = -1. It makes that spot the start position and
		/// re-enters the phase matching the thresholds already reached.
		/// </summary>
		public void CheckpointActivation()
		{
			if (!_activated) return;
			var highest = 0;
			var max = -100500f;
			for (var i = 0; i < Platforms.PlatformTransforms.Length; i++)
			{
				if (Platforms.PlatformTransforms[i].position.y > max)
				{
					max = Platforms.PlatformTransforms[i].position.y;
					highest = i;
				}
			}

			FSMCharacterControl.Instance.Transform.position =
				new Vector3(Platforms.PlatformTransforms[highest].position.x + 3.2f,
					Platforms.PlatformTransforms[highest].position.y + 2.6f, -1f);
			FSMCharacterControl.Instance.StartPosition =
				new Vector3(Platforms.PlatformTransforms[highest].position.x + 3.2f,
					Platforms.PlatformTransforms[highest].position.y + 2.6f, -1f);
			FSMCharacterControl.Instance.AnimationSystem.Update(0.1f);
			if (_secondCheckpointReached) SetTransition(Transition.FightState3);
			else if (_firstCheckpointReached) SetTransition(Transition.FightState2);
			else SetTransition(Transition.FightState1);
		}

		/// <summary>
		/// Waits one frame, puts the player above the highest platform with the same offsets as
		/// CheckpointActivation, and then activates the player object.
		/// </summary>
		private IEnumerator PlayerToPlatform()
		{
			yield return new WaitForEndOfFrame();
			var highest = 0;
			var max = -100500f;
			for (var i = 0; i < Platforms.PlatformTransforms.Length; i++)
			{
				if (Platforms.PlatformTransforms[i].position.y > max)
				{
					max = Platforms.PlatformTransforms[i].position.y;
					highest = i;
				}
			}

			FSMCharacterControl.Instance.Transform.position =
				new Vector3(Platforms.PlatformTransforms[highest].position.x + 3.2f,
					Platforms.PlatformTransforms[highest].position.y + 2.6f, -1f);
			FSMCharacterControl.Instance.gameObject.SetActive(true);
		}

		/// <summary>
		/// The target platform is fixed when the coroutine starts. Each frame, every laser is
		/// rotated about z toward the target plus its offset. Atan2 gives radians, which are
		/// converted to degrees, so an aim point 3 right and 3 up gives 45°. When the flag clears,
		/// the lasers are hidden.
		/// </summary>
		private IEnumerator LasersFollower()
		{
			var target = Platforms.PlatformTransforms[PlatformToHitIn];
			Lasers[1].Offset = _firstOffsetFromPlatform;
			Lasers[0].Offset = _secondOffsetFromPlatform;
			foreach (var l in Lasers)
				l.gameObject.SetActive(true);
			while (_lasersActive)
			{
				foreach (var laser in Lasers)
				{
					var lookAtAngles = Mathf.Atan2(target.position.y + laser.Offset.y - laser.Transform.position.y,
						target.position.x + laser.Offset.x - laser.Transform.position.x);
					var angleDeg = 180f / Mathf.PI * lookAtAngles;
					laser.Transform.rotation = Quaternion.Euler(0f, 0f, angleDeg);
				}

				yield return new WaitForEndOfFrame();
			}

			foreach (var l in Lasers)
				l.gameObject.SetActive(false);
		}

		private Color _whiteColor = new Color(1f, 1f, 1f, 1f);

		/// <summary>
		/// Pulses green and blue as |cos(2.6t)|, which tints the materials red with a period of
		/// about 1.21 s. They stay white while the hit flash runs. The pulse ends after
		/// VulnarableDelay, when Vulnarable clears or when the object deactivates, and then the
		/// colour is reset to white.
		/// </summary>
		private IEnumerator VulnarableBlink()
		{
			var t = 0f;
			SoundLoopEvent.Invoke("Ready", true);
			while (t < VulnarableDelay && gameObject.activeSelf && Vulnarable)
			{
				_whiteColor.g = _whitey ? 1f : Mathf.Abs(Mathf.Cos(t * 2.6f));
				_whiteColor.b = _whitey ? 1f : Mathf.Abs(Mathf.Cos(t * 2.6f));
				foreach (var material in BossMaterials)
					material.SetColor("_Color", _whiteColor);
				t += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}

			SoundLoopEvent.Invoke("Ready", false);
			_whiteColor = Color.white;
			foreach (var material in BossMaterials)
				material.SetColor("_Color", _whiteColor);
		}

		/// <summary>
		/// Deactivation stops coroutines before they reach their reset, so the materials are set
		/// back to white here.
		/// </summary>
		private void OnDisable()
		{
			_whiteColor = Color.white;
			foreach (var material in BossMaterials)
				material.SetColor("_Color", _whiteColor);
		}

		/// <summary>
		/// Invoked once, when a hit brings HitPoints to zero.
		/// </summary>
		public delegate void OnBossDied();
	}
}
