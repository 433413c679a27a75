/*
 * Runs a three-phase boss fight. MakeFSM builds the states in Start, and Update ticks them once
 * Activate is called. The fight states pick attacks by calling HitClosestPlatform,
 * SplitClosestPlatform or ReleaseSpiders. Each of these starts a Spine animation and sets
 * IsAttacking. Spine events then damage platforms, open the Vulnarable window or spawn spit. When
 * an animation completes or is interrupted, the boss returns to idle and LastAttackTime is
 * stamped, which paces the next attack. Damage only lands while Vulnarable. Falling below two
 * thirds and one third of the starting HP moves the fight to the next phase.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.DarkWoodBossFight;
using Assets.Scripts.Enums;
using Assets.Scripts.FSM;
using Spine;
using Spine.Unity;
using UnityEngine;
using Event = Spine.Event;

namespace Assets.Scripts.NPC
{
    public class DarkWoodBoss : NPC
    {
        public override bool CanBounce => _canBounce;
        [HideInInspector]
        public override GameObject Object => gameObject;

        public override int Damage
        {
            get => _damage;
            set => _damage = value;
        }

        public override NPCtype Type
        {
            get => _type;
            set => _type = value;
        }

        /// <summary>
        /// This auto-property is separate from the private _lastDamageTime field.
        /// ApplyDamageWithDelay reads and writes only that field.
        /// </summary>
        public override float LastDamageTime { get; set; }

        public override int HitPoints
        {
            get => _hitPoints;
            set => _hitPoints = value;
        }

        public SkeletonAnimation AnimationSystem;
        public Transform Transform;

        #region Platform Animators

        /// <summary>
        /// These platform arrays and the three animation-name arrays are all indexed by the same
        /// platform number, taken from PlayerCurrentlyOn, so they must share order and length.
        /// </summary>
        public Animator[] PlatformAnimators;
        public PlatformAdditional[] PlatformAdditionals;
        public Transform[] PlatformTransforms;

        public string[] RegularAttackOnPlatformAnimationNames;
        public string[] VulnarableAttackOnPlatformAnimationNames;
        public string[] SplitOnPlatformAnimationNames;

        #endregion

        #region Spiders

        /// <summary>
        /// Indexed by platform number like the arrays above. ReleaseSpiders reads indices 0 to 4,
        /// while SetDark and CheckpointActivation touch every entry.
        /// </summary>
        public GameObject[] Spiders;

        #endregion

        #region Cut Scene Elements

        /// <summary>
        /// Turned on by MakeDark in the third phase. MakeDark ramps the material's _Alpha, and
        /// OnDisable puts it back to 1.
        /// </summary>
        public GameObject DarknessGameObject;
        public Material DarknessMaterial;

        #endregion

        #region Mirage Elements

        /// <summary>
        /// SpitPrefab is spawned by the spit_create event. While FightState3 is current,
        /// LightsAnimationSystem replays every attack animation.
        /// </summary>
        public GameObject SpitPrefab;
        public GameObject LightsOnlyGameObject;
        public SkeletonAnimation LightsAnimationSystem;

        #endregion

        /// <summary>
        /// Platform index the next attack targets. No code in this class writes it, and the attack
        /// methods copy it into LastIndex.
        /// </summary>
        [HideInInspector] public int PlayerCurrentlyOn;

        /// <summary>
        /// Set to Time.time when an attack, spit or idle_blue animation completes or is
        /// interrupted. The fight states wait DelayBetweenAttacks seconds past this value.
        /// </summary>
        [HideInInspector] public float LastAttackTime;

        /// <summary>
        /// Set by each attack method. Cleared by the complete and interrupt handlers, by
        /// CheckpointActivation and by a fight state's DoBeforeEntering. The fight states do
        /// nothing while it is true.
        /// </summary>
        [HideInInspector] public bool IsAttacking;

        /// <summary>
        /// Copied from the inspector HitPoints in Start and used as the denominator of the phase
        /// thresholds.
        /// </summary>
        private int _maximumHP;

        /// <summary>
        /// Raised by the vulnarable Spine event. Lowered when an attack, spit or idle_blue
        /// animation ends, or when the boss dies. Damage lands only while it is true, and RedBlink
        /// loops until it drops.
        /// </summary>
        [HideInInspector] public bool Vulnarable;

        private SoundAdditionalEvent _soundEvent;

        /// <summary>
        /// Creates the event on first use, but calls Initialize with this gameObject on every read.
        /// </summary>
        public SoundAdditionalEvent SoundEvent
        {
            get
            {
                if (_soundEvent == null)
                {
                    _soundEvent = new SoundAdditionalEvent();
                }

                _soundEvent.Initialize(gameObject);
                return _soundEvent;
            }
        }
        
        private SoundLoopAdditionalEvent _soundLoopEvent;

        /// <summary>
        /// Same pattern as SoundEvent: built once, re-initialized on every read.
        /// </summary>
        public SoundLoopAdditionalEvent SoundLoopEvent
        {
            get
            {
                if (_soundLoopEvent == null)
                {
                    _soundLoopEvent = new SoundLoopAdditionalEvent();
                }

                _soundLoopEvent.Initialize(gameObject);
                return _soundLoopEvent;
            }
        }
        

        #region Spine Animation Events

        /// <summary>
        /// Compared with each Spine event's name in HandleAnimationEvent, so they must match the
        /// event names in the skeleton data.
        /// </summary>
        [SpineEvent] private const string AttackHitEventName = "attack_hit";
        [SpineEvent] private const string VulnarableEventName = "vulnarable";
        [SpineEvent] private const string SpitCreateEventName = "spit_create";
        
        #endregion

        private FSMSystem fsm;
        private float _lastDamageTime;

        public delegate void OnBossDied();

        /// <summary>
        /// Called from ApplyDamageWithDelay when a hit takes HitPoints to zero or below, before the
        /// death animation starts.
        /// </summary>
        public OnBossDied OnBossDiedDelegate;

        [SerializeField] private bool _canBounce;
        [SerializeField] private int _damage;
        [SerializeField] private NPCtype _type;
        [SerializeField] private int _hitPoints;

        /// <summary>
        /// Seconds the fight states wait after LastAttackTime before choosing the next attack.
        /// </summary>
        public float DelayBetweenAttacks = 1.5f;

        /// <summary>
        /// Until Activate sets this, Update skips the state machine entirely.
        /// </summary>
        private bool _activated;

        //Chekpoints
        private bool _firstCheckpointReached;
        /// <summary>
        /// Each checkpoint flag makes its phase transition fire once, even though later hits keep
        /// the HP ratio below the threshold.
        /// </summary>
        private bool _secondCheckpointReached;

        //Whitey;
        private bool _whitey;

        /// <summary>
        /// Forwards to the state machine, which MakeFSM only creates in Start.
        /// </summary>
        public override void SetTransition(Transition t)
        {
            fsm.PerformTransition(t);
        }

        public override void MoveFromPlayerRunHit(Vector3 vel)
        {
        }

        /// <summary>
        /// Slots tinted by RedBlink. Start fills this list with the jaw, eye, head and body slots.
        /// </summary>
        private List<Slot> SlotsForBlink = new List<Slot>();

        /// <summary>
        /// A hit is dropped if less than 0.4 s has passed since the last accepted hit, or if the
        /// boss is not Vulnarable. An accepted hit updates the boss HP bar, plays a hurt sound and
        /// starts the white flash. The HP ratio then chooses the phase. With 30 max HP, HP 19 gives
        /// 0.633 and enters FightState2, and HP 9 gives 0.3 and enters FightState3. One large hit
        /// can cross both thresholds and fire both transitions in order.
        /// </summary>
        public override void ApplyDamageWithDelay(int dmg, float delay)
        {
            if ((Time.time - _lastDamageTime) < 0.4f)
                return;
            if (!Vulnarable)
                return;

            HitPoints -= dmg;
            _lastDamageTime = Time.time;
            UIController.Instance.UpdateBossHpIndicator();
            SoundEvent.Invoke("Hurt_", true, 1, 4);
            StartCoroutine(Whitey(0.33f));
            // Clearing Vulnarable ends the RedBlink loop and blocks further hits. The return skips
            // the phase checks, and the death animation's completion later calls Win.
            if (HitPoints <= 0)
            {
                Vulnarable = false;
                if (OnBossDiedDelegate != null)
                {
                    OnBossDiedDelegate();
                }

                AnimationSystem.AnimationState.SetAnimation(0, "death", false);
                SoundEvent.Invoke("Death", false, 0, 0);
                return;
            }

            // Adding 0f forces float division. Integer division would give 0 for every HP below
            // the maximum.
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
        /// Flashes the skeleton white. It sets every slot's main colour to white and fades the
        /// second colour (r2, g2, b2) from 1 to 0 over time seconds. For example, halfway through
        /// 0.33 s the second colour is 0.5. While _whitey is true, RedBlink leaves its slots white.
        /// </summary>
        private IEnumerator Whitey(float time)
        {
            _whitey = true;
            for (var t = 0f; t < time; t += Time.deltaTime)
            {
                var color = new Color(1 - t / time, 1 - t / time, 1 - t / time, 1);
                foreach (var slot in AnimationSystem.skeleton.Slots)
                {
                    slot.r = 1;
                    slot.g = 1;
                    slot.b = 1;
                    slot.r2 = color.r;
                    slot.g2 = color.g;
                    slot.b2 = color.b;
                }

                // Waiting a frame per step means t advances by that frame's deltaTime.
                yield return new WaitForEndOfFrame();
            }

            // Resets the second colour to black once the fade loop ends.
            var c = new Color(0, 0, 0, 1);
            foreach (var slot in AnimationSystem.skeleton.Slots)
            {
                slot.r2 = c.r;
                slot.g2 = c.g;
                slot.b2 = c.b;
            }

            _whitey = false;
        }

        /// <summary>
        /// Order matters here. _maximumHP must be read before any damage arrives, and the FSM must
        /// exist before the first SetTransition. After that, the Spine callbacks are hooked up and
        /// the blink slots are found by name.
        /// </summary>
        private void Start()
        {
            _maximumHP = HitPoints;
            MakeFSM();
            SetTransition(Transition.Idle);
            AnimationSystem.state.Event += HandleAnimationEvent;
            AnimationSystem.state.Complete += HandleCompleteEvent;
            AnimationSystem.state.Interrupt += HandleInterruptEvent;
            var skel = AnimationSystem.skeleton;
            var slot = skel.FindSlot("jaw_L_BIG");
            SlotsForBlink.Add(slot);
            slot = skel.FindSlot("jaw_R_BIG");
            SlotsForBlink.Add(slot);
            slot = skel.FindSlot("jaw_L_small");
            SlotsForBlink.Add(slot);
            slot = skel.FindSlot("jaw_R_small");
            SlotsForBlink.Add(slot);
            slot = skel.FindSlot("eye1");
            SlotsForBlink.Add(slot);
            // Adds eye_2 through eye_11.
            for (int i = 2; i < 12; i++)
            {
                slot = skel.FindSlot("eye_" + i);
                SlotsForBlink.Add(slot);
            }

            slot = skel.FindSlot("head");
            SlotsForBlink.Add(slot);
            slot = skel.FindSlot("body");
            SlotsForBlink.Add(slot);
        }

        /// <summary>
        /// Each frame, the current state first checks its transitions and then acts, but only after
        /// Activate.
        /// </summary>
        private void Update()
        {
            if (_activated)
            {
                fsm.CurrentState.Reason();
                fsm.CurrentState.Act();
            }
        }

        /// <summary>
        /// Puts the darkness material's _Alpha back to 1, the value MakeDark finishes on.
        /// </summary>
        private void OnDisable()
        {
            DarknessMaterial.SetFloat("_Alpha", 1.0f);
        }

        /// <summary>
        /// Detaches the boss from its parent and moves the FSM from Idle to FightState1. It then
        /// stores the player's current position as StartPosition and calls SaveGame with false,
        /// then true.
        /// </summary>
        public void Activate()
        {
            _activated = true;
            Transform.SetParent(null);
            SetTransition(Transition.FightState1);
            FSMCharacterControl.Instance.StartPosition = FSMCharacterControl.Instance.Transform.position;
            SaveLoadMenu.Instance.SaveGame(false);
            SaveLoadMenu.Instance.SaveGame(true);
        }

        
        
        /// <summary>
        /// attack_hit damages the platform chosen when the attack started. vulnarable opens the
        /// damage window and starts the red pulse. spit_create parents a new spit to the player at
        /// local offset (0, -0.75, -1), but only if that platform's transform has no children.
        /// </summary>
        private void HandleAnimationEvent(TrackEntry entry, Event e)
        {
            if (e.Data.name.Equals(AttackHitEventName))
            {
                PlatformAdditionals[LastIndex].TakeAttack();
            }

            if (e.Data.name.Equals(VulnarableEventName))
            {
                Vulnarable = true;
                StartCoroutine(RedBlink());
                SoundEvent.Invoke("Stuck", false, 0, 0);
            }

            if (e.Data.name.Equals(SpitCreateEventName))
            {
                if (PlatformTransforms[LastIndex].childCount == 0)
                {
                    var spit = Instantiate(SpitPrefab, FSMCharacterControl.Instance.Transform);
                    spit.transform.localPosition = new Vector3(0, -0.75f, -1);
                }
            }
        }

        /// <summary>
        /// Matches animation names by substring. Any name containing attack, spit or idle_blue ends
        /// the attack: it closes the damage window, returns both skeletons to looping idle and
        /// stamps LastAttackTime. For attack animations it also resumes the platform Animator
        /// paused by HitClosestPlatform. A split animation whose name contains none of these
        /// strings would leave IsAttacking set.
        /// </summary>
        private void HandleCompleteEvent(TrackEntry entry)
        {
            if (entry.animation.name.Contains("attack"))
            {
                Vulnarable = false;
                PlatformAnimators[LastIndex].speed = 1;
                IsAttacking = false;
                AnimationSystem.AnimationState.SetAnimation(0, "idle", true);
                if (fsm.CurrentStateID == StateID.FightState3)
                {
                    LightsAnimationSystem.AnimationState.SetAnimation(0, "idle", true);
                }

                LastAttackTime = Time.time;
            }

            if (entry.animation.name.Contains("spit"))
            {
                Vulnarable = false;
                IsAttacking = false;
                AnimationSystem.AnimationState.SetAnimation(0, "idle", true);
                if (fsm.CurrentStateID == StateID.FightState3)
                {
                    LightsAnimationSystem.AnimationState.SetAnimation(0, "idle", true);
                }

                LastAttackTime = Time.time;
            }

            if (entry.animation.name.Contains("idle_blue"))
            {
                Vulnarable = false;
                IsAttacking = false;
                AnimationSystem.AnimationState.SetAnimation(0, "idle", true);
                if (fsm.CurrentStateID == StateID.FightState3)
                {
                    LightsAnimationSystem.AnimationState.SetAnimation(0, "idle", true);
                }

                LastAttackTime = Time.time;
            }

            if (entry.animation.name.Contains("death"))
            {
                UIController.Instance.Win();
            }
        }

        /// <summary>
        /// Applies the same reset when an attack is cut short by another SetAnimation. The HP check
        /// stops the death animation, which interrupts the current one, from being replaced by
        /// idle.
        /// </summary>
        private void HandleInterruptEvent(TrackEntry entry)
        {
            if (HitPoints <= 0)
                return;

            if (entry.animation.name.Contains("attack"))
            {
                Vulnarable = false;
                PlatformAnimators[LastIndex].speed = 1;
                IsAttacking = false;
                AnimationSystem.AnimationState.SetAnimation(0, "idle", true);
                if (fsm.CurrentStateID == StateID.FightState3)
                {
                    LightsAnimationSystem.AnimationState.SetAnimation(0, "idle", true);
                }

                LastAttackTime = Time.time;
            }

            if (entry.animation.name.Contains("spit"))
            {
                Vulnarable = false;
                IsAttacking = false;
                AnimationSystem.AnimationState.SetAnimation(0, "idle", true);
                if (fsm.CurrentStateID == StateID.FightState3)
                {
                    LightsAnimationSystem.AnimationState.SetAnimation(0, "idle", true);
                }

                LastAttackTime = Time.time;
            }

            if (entry.animation.name.Contains("idle_blue"))
            {
                Vulnarable = false;
                IsAttacking = false;
                AnimationSystem.AnimationState.SetAnimation(0, "idle", true);
                if (fsm.CurrentStateID == StateID.FightState3)
                {
                    LightsAnimationSystem.AnimationState.SetAnimation(0, "idle", true);
                }

                LastAttackTime = Time.time;
            }
        }

        /// <summary>
        /// Platform index saved when an attack starts. The event and end handlers use it, so they
        /// act on that platform even if PlayerCurrentlyOn changes during the attack.
        /// </summary>
        [HideInInspector] public int LastIndex;

        /// <summary>
        /// Allowed transitions are Idle to itself or FightState1, FightState1 to FightState2, and
        /// FightState2 to FightState3. FightState3 has none, so the third phase lasts until death.
        /// </summary>
        private void MakeFSM()
        {
            var idle = new DarkWoodBossIdleState(this);
            idle.AddTransition(Transition.Idle, StateID.Idle);
            idle.AddTransition(Transition.FightState1, StateID.FightState1);

            var fight1 = new DarkWoodBossFirstFightState(this);
            fight1.AddTransition(Transition.FightState2, StateID.FightState2);

            var fight2 = new DarkWoodBossSecondFightState(this);
            fight2.AddTransition(Transition.FightState3, StateID.FightState3);

            var fight3 = new DarkWoodBossThirdFightState(this);

            fsm = new FSMSystem();
            fsm.AddState(idle);
            fsm.AddState(fight1);
            fsm.AddState(fight2);
            fsm.AddState(fight3);
        }

        /// <summary>
        /// Freezes the player's platform Animator at speed 0 until the attack ends. It then plays
        /// that platform's vulnerable or regular attack animation, and vuln also picks the claw
        /// sound. The damage window only opens when the animation fires its vulnarable event.
        /// </summary>
        public void HitClosestPlatform(bool vuln)
        {
            IsAttacking = true;
            var index = PlayerCurrentlyOn;
            LastIndex = index;
            PlatformAnimators[index].speed = 0;
            if (vuln)
            {
                SoundEvent.Invoke("Claw_3", false, 0, 0);
            }
            else
            {
                SoundEvent.Invoke("Claw_", true, 1, 2);
            }
            AnimationSystem.AnimationState.SetAnimation(0,
                !vuln ? RegularAttackOnPlatformAnimationNames[index] : VulnarableAttackOnPlatformAnimationNames[index],
                false);
            // In the third phase, the lights skeleton plays the same animation so the two stay in
            // step.
            if (fsm.CurrentStateID == StateID.FightState3)
            {
                LightsAnimationSystem.AnimationState.SetAnimation(0,
                    !vuln ? RegularAttackOnPlatformAnimationNames[index] : VulnarableAttackOnPlatformAnimationNames[index],
                    false);
            }
        }

        /// <summary>
        /// Plays the platform's split animation without pausing its Animator. IsAttacking is
        /// cleared only if that animation's name contains attack, spit or idle_blue.
        /// </summary>
        public void SplitClosestPlatform()
        {
            IsAttacking = true;
            var index = PlayerCurrentlyOn;
            LastIndex = index;
            AnimationSystem.AnimationState.SetAnimation(0, SplitOnPlatformAnimationNames[index], false);
            SoundEvent.Invoke("Web", false, 0, 0);
            
            if (fsm.CurrentStateID == StateID.FightState3)
            {
                LightsAnimationSystem.AnimationState.SetAnimation(0, SplitOnPlatformAnimationNames[index], false);
            }
        }

        /// <summary>
        /// Activates the inactive spiders on platforms 0 to 4, skipping the player's platform. With
        /// the player on 2, it wakes 0, 1, 3 and 4. The non-looping idle_blue animation clears
        /// IsAttacking when it ends.
        /// </summary>
        public void ReleaseSpiders()
        {
            IsAttacking = true;
            SoundEvent.Invoke("Spiders", false, 0, 0);
            for (int i = 0; i < 5; i++)
            {
                if (i != PlayerCurrentlyOn)
                {
                    if (!Spiders[i].activeSelf)
                    {
                        Spiders[i].SetActive(true);
                    }
                }
            }

            AnimationSystem.AnimationState.SetAnimation(0, "idle_blue", false);
            if (fsm.CurrentStateID == StateID.FightState3)
            {
                LightsAnimationSystem.AnimationState.SetAnimation(0, "idle_blue", false);
            }
        }

        /// <summary>
        /// Pulses the blink slots red while Vulnarable. Green and blue drop by up to 0.6 (0.4 for
        /// the body slot), following |sin(4·time)|, so at the peak they sit at 0.4 (0.6 for the
        /// body). Slots stay white while Whitey runs. The Ready loop sound plays throughout, and
        /// when the loop ends the slots return to white.
        /// </summary>
        private IEnumerator RedBlink()
        {
            Color color = new Color(1f, 1f, 1f, 1f);
            SoundLoopEvent.Invoke("Ready", true);
            while (Vulnarable)
            {
                foreach (var slot in SlotsForBlink)
                {
                    float addition = slot.ToString().Equals("body") ? .4f : .6f;
                    color = _whitey
                        ? new Color(1, 1, 1, 1)
                        : new Color(1, 1 - Mathf.Lerp(0, addition, Mathf.Abs(Mathf.Sin(Time.time * 4))),
                            1 - Mathf.Lerp(0, addition, Mathf.Abs(Mathf.Sin(Time.time * 4))));
                    slot.R = color.r;
                    slot.B = color.b;
                    slot.G = color.g;
                    slot.A = color.a;
                }

                yield return new WaitForEndOfFrame();
            }

            color = new Color(1f, 1f, 1f, 1f);
            SoundLoopEvent.Invoke("Ready", false);
            foreach (var slot in SlotsForBlink)
            {
                slot.R = color.r;
                slot.B = color.b;
                slot.G = color.g;
                slot.A = color.a;
            }
        }

        /// <summary>
        /// Starts the darkness fade and marks each spider as dark, so every spider needs a
        /// DarkWoodLittleSpiderOnBoss component.
        /// </summary>
        public void SetDark()
        {
            StartCoroutine(MakeDark());
            SoundEvent.Invoke("Darkness", false, 0, 0);
            foreach (var spider in Spiders)
            {
                spider.GetComponent<DarkWoodLittleSpiderOnBoss>().IsDark = true;
            }
        }

        /// <summary>
        /// Returns the boss to looping idle with no attack in progress and hides every spider.
        /// </summary>
        public void CheckpointActivation()
        {
            IsAttacking = false;
            AnimationSystem.AnimationState.SetAnimation(0, "idle", true);
            foreach (var spider in Spiders)
            {
                spider.SetActive(false);
            }
        }

        /// <summary>
        /// Ramps _Alpha from 0 to 1 in about half a second, since t grows by twice deltaTime. It
        /// then switches the skeleton to the black skin and sets _Alpha to exactly 1, because the
        /// last step can overshoot.
        /// </summary>
        private IEnumerator MakeDark()
        {
            DarknessMaterial.SetFloat("_Alpha", 0);
            DarknessGameObject.SetActive(true);
            float t = 0;
            while (t < 1.0f)
            {
                t += Time.deltaTime * 2;
                DarknessMaterial.SetFloat("_Alpha", t);
                yield return new WaitForEndOfFrame();
            }

            AnimationSystem.skeleton.SetSkin("black");
            DarknessMaterial.SetFloat("_Alpha", 1);
        }
    }
}
