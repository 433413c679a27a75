/*
 * Controls the village boss fight through an FSMSystem of six states whose transition tables
 * MakeFSM builds in Start. Update ticks Reason then Act of the current state, but only after
 * Activate sets IsActive. Most transitions come from Spine callbacks. Start, complete and custom
 * events of named animations place the splash, spawn shells, switch vulnerability and pick the
 * next phase, which depends on the fill of the UI boss HP bar. Hits count only while Vulnarable.
 * At zero hit points the death animation's event turns the rig into physics bodies, fades the
 * materials and calls UIController.Win.
 */
using System.Collections;
using Assets.Scripts.AdditionalObjects;
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.Enums;
using Assets.Scripts.FSM;
using Spine.Unity;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.NPC
{
    public class Village_Boss_NPC : NPC
    {
        /// <summary>
        /// Seconds of idle between repeated volleys in ShootingDelay.
        /// </summary>
        public float TurnOutDelay = 0.5f;
        /// <summary>
        /// Seconds the corn rain object stays active in ActivateShower.
        /// </summary>
        public float CornRainTime = 5f;
        /// <summary>
        /// Gravity, RunSpeed and the two damping values are the tuning read by Move.
        /// </summary>
        public float Gravity = -25f;
        public float RunSpeed = 4f;
        public float GroundDamping = 20f;
        public float InAirDamping = 5f;
        public float JumpHeight = 3f;
        public delegate void OnBossDied();

        /// <summary>
        /// Local position given to the splash animation under ShootTransformForSplash when a
        /// shooting animation starts.
        /// </summary>
        public Vector3 SplashShootPosition;

        public Transform ShootTransformForSplash;
        public Transform BaseTransformForSplash;

        [SerializeField] private bool _canBounce;
        /// <summary>
        /// Carried between Move calls and replaced by the controller's resulting velocity after
        /// each move.
        /// </summary>
        [HideInInspector] public Vector3 Velocity;
        [HideInInspector] public float NotGroundedTime;

        /// <summary>
        /// Copy of _damage taken in Start; the Vulnerable event and MakeInvulnerable restore
        /// _damage from it.
        /// </summary>
        [HideInInspector] public int CachedDamage;

        /// <summary>
        /// Custom Spine event names matched in HandleAnimationEvent; DeathEvent is also passed as a
        /// sound name in DeathSound.
        /// </summary>
        [SpineEvent] public const string FirstShootEventName = "FirstShoot";
        [SpineEvent] public const string ShootEventName = "Shoot";
        [SpineEvent] public const string ShootingFinishedEventName = "ShootingFinished";
        [SpineEvent] public const string ReloadFinishedEventName = "ReloadFinished";
        [SpineEvent] public const string VulnerableEventName = "Vulnerable";
        [SpineEvent] public const string InvulnerableEventName = "Invulnerable";
        [SpineEvent] public const string RocketLaunchEventName = "Launch";
        [SpineEvent] public const string DeathEvent = "Death";
        [SpineEvent] public const string RocketParticlesEventName = "RocketParticles";

        /// <summary>
        /// While set, FixedUpdate does not start a new raid. It is set by CheckForRide and when the
        /// prepare animation completes, and cleared when track 3 completes or the activated state
        /// arrives.
        /// </summary>
        [HideInInspector] public bool CurrentlyOnRade;
        
        /// <summary>
        /// Gates ApplyDamageWithDelay and keeps VulnarableBlink looping.
        /// </summary>
        [HideInInspector] public bool Vulnarable;
        
        [SerializeField] private int _damage;

        [SerializeField] private NPCtype _type;

        [SerializeField] private int _hitPoints;

        public SkeletonAnimation SplashAnimation;
        public BossFightZone FightZone;
        public CharacterController2D Controller;
        public Vector3 TargetLockedPosition;
        public Transform CharacterBone;
        public Transform TargetBone;
        public SkeletonUtilityBone[] RocketBones;
        public bool RocketLaunched;

        public Material[] BossMaterials;

        public ParticleSystem RocketParticleSystem;

        public GameObject TailParticleGameObject;

        public GameObject CornRainObject;
        public GameObject ShellFollowPrefab;
        public SkeletonAnimation AnimationSystem;
        public WatchConstraint WatchConstraint;
        public GameObject[] ShellPrefabs;
        public Transform[] GunpointTransforms;

        public Rigidbody2D[] PartsToMove;
        public int FightState;

        public OnBossDied OnBossDiedDelegate;

        private int _currentGunpoint;
        public Transform Transform;

        private VillageBossIdleState _idle;
        public bool IsActive;

        public override bool CanBounce => _canBounce;

        private FSMSystem fsm;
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

        public override float LastDamageTime { get; set; }

        public override int HitPoints
        {
            get => _hitPoints;
            set => _hitPoints = value;
        }

        /// <summary>
        /// Requests are dropped once HitPoints is zero or less, so nothing can pull the boss out of
        /// its death animation.
        /// </summary>
        public override void SetTransition(Transition t)
        {
            if (HitPoints > 0)
                fsm.PerformTransition(t);
        }

        public Transform PositionToReachTransform;
        public DoorOpenedByAction DoorToClose;

        private SoundAdditionalEvent _soundEvent;
        public SoundAdditionalEvent SoundEvent
        {
            // Created on first use, but Initialize runs with this gameObject on every read.
            get
            {
                if (_soundEvent == null) _soundEvent = new SoundAdditionalEvent();
                _soundEvent.Initialize(gameObject);
                return _soundEvent;
            }
        }

        private SoundLoopAdditionalEvent _soundLoopEvent;
        public SoundLoopAdditionalEvent SoundLoopEvent
        {
            get
            {
                if (_soundLoopEvent == null) _soundLoopEvent = new SoundLoopAdditionalEvent();
                _soundLoopEvent.Initialize(gameObject);
                return _soundLoopEvent;
            }
        }

        public override void MoveFromPlayerRunHit(Vector3 vel)
        {
        }
        /// <summary>
        /// The FSM must exist before SetTransition and before any Spine callback, because the
        /// handlers call SetTransition.
        /// </summary>
        private void Start()
        {
            CachedDamage = _damage;
            Transform = transform;
            Controller = GetComponent<CharacterController2D>();
            MakeFSM();
            SetTransition(Transition.Idle);
            AnimationSystem.state.Event += HandleAnimationEvent;
            AnimationSystem.state.Complete += HandleCompleteEvent;
            AnimationSystem.state.Start += HandleStartEvent;
        }

        /// <summary>
        /// Reason runs before Act, so a transition chosen in Reason takes effect before Act runs.
        /// </summary>
        private void Update()
        {
            if (!IsActive) return;
            fsm.CurrentState.Reason();
            fsm.CurrentState.Act();
        }

        /// <summary>
        /// Raid checks run even before activation, but never while a raid is running, during
        /// VillageRiding, or while the boss is vulnerable.
        /// </summary>
        private void FixedUpdate()
        {
            if (!CurrentlyOnRade && fsm.CurrentStateID != StateID.VillageRiding && !Vulnarable)
            {
                CheckForRide();
            }
        }

        /// <summary>
        /// Each branch returns, so one start animation triggers at most one splash setup; the
        /// splash plays the animation of the same name on its own track 0.
        /// </summary>
        private void HandleStartEvent(Spine.TrackEntry entry)
        {
            if (entry.animation.name.Equals("03 - Shooting"))
            {
                SoundEvent.Invoke("Shoot_", true, 1, 2);
                SplashAnimation.transform.SetParent(ShootTransformForSplash);
                SplashAnimation.transform.localPosition = SplashShootPosition;
                SplashAnimation.transform.rotation = Quaternion.Euler(Vector3.zero);
                SplashAnimation.state.SetAnimation(0, "03 - Shooting", false);
                return;
            }

            if (entry.animation.name.Equals("04 - Reload"))
            {
                SoundEvent.Invoke("Reload_", true, 1, 3);
                return;
            }

            if (entry.animation.name.Equals("05 - Leroy_Jenkins_prepare"))
            {
                SplashAnimation.transform.SetParent(BaseTransformForSplash);
                // Under the base transform the splash sits at the origin, offset 0.01 toward -z.
                SplashAnimation.transform.localPosition = Vector3.zero + Vector3.back * 0.01f;
                SplashAnimation.transform.rotation = Quaternion.Euler(Vector3.zero);
                SplashAnimation.state.SetAnimation(0, "05 - Leroy_Jenkins_prepare", false);
                return;
            }

            if (entry.animation.name.Equals("07 - Leroy_Jenkins_stop"))
            {
                SplashAnimation.transform.SetParent(BaseTransformForSplash);
                SplashAnimation.transform.localPosition = Vector3.zero + Vector3.back * 0.01f;
                SplashAnimation.transform.rotation = Quaternion.Euler(Vector3.zero);
                SplashAnimation.state.SetAnimation(0, "07 - Leroy_Jenkins_stop", false);
                return;
            }
        }
        private void HandleCompleteEvent(Spine.TrackEntry entry)
        {
            // Track checks come first, so the name tests below only see animations on other
            // tracks. Track 3 holds the raid started by CheckForRide; clearing it and the flag
            // allows the next raid.
            if (entry.TrackIndex == 3)
            {
                CurrentlyOnRade = false;
                AnimationSystem.state.ClearTrack(3);
                return;
            }

            // Track 2 holds the hit animation from ApplyDamageWithDelay.
            if (entry.trackIndex == 2)
            {
                AnimationSystem.state.ClearTrack(2);
                return;
            }
            if (entry.animation.name.Equals("04 - Reload"))
            {
                SetTransition(Transition.SawPlayer);
                return;
            }

            // After the big rocket the boss turns vulnerable while the corn rain runs;
            // ActivateShower later moves on to VillageRiding.
            if (entry.animation.name.Equals("08 - Big_Rocket"))
            {
                MakeVulnerable();
                StartCoroutine(ActivateShower());
                return;
            }
            
            // The prepare animation hands off to the looping charge on track 1; setting
            // CurrentlyOnRade keeps FixedUpdate from starting a raid over it.
            if (entry.animation.name.Equals("05 - Leroy_Jenkins_prepare"))
            {
                CurrentlyOnRade = true;
                AnimationSystem.AnimationState.SetAnimation(1, "06 - Leroy_Jenkins", true);
                return;
            }
        }
        private void HandleAnimationEvent(Spine.TrackEntry entry, Spine.Event e)
        {
            switch (e.data.name)
            {
                case ShootEventName:
                    // Random.Range with integers excludes the upper bound, so any gunpoint index
                    // from 0 to Length - 1 can be picked.
                    Instantiate(ShellFollowPrefab, GunpointTransforms[Random.Range(0, GunpointTransforms.Length)].position, Quaternion.identity)
                        .GetComponent<CornShellFollow>().TargetVector = TargetLockedPosition;
                    return;         
                case FirstShootEventName:
                    // Locks a point 50 units past the player along the line from the first
                    // gunpoint. For a gunpoint at (0,0) and the player at (3,4), the direction is
                    // (0.6,0.8) and the target is (33,44). Rotation is then frozen, so the volley
                    // keeps this aim.
                    TargetLockedPosition = FSMCharacterControl.Instance.Transform.position + (FSMCharacterControl.Instance.Transform.position - GunpointTransforms[0].position).normalized * 50;
                    WatchConstraint.CanRotate = false;
                    TargetBone.transform.position = FSMCharacterControl.Instance.Transform.position;
                    Instantiate(ShellFollowPrefab, GunpointTransforms[Random.Range(0, GunpointTransforms.Length)].position, Quaternion.identity)
                        .GetComponent<CornShellFollow>().TargetVector = TargetLockedPosition;
                    return;
                case ShootingFinishedEventName:
                    // Both low-HP branches act the same: at a fill of 0.666 or less, the first
                    // finished volley leads to riding and later ones to reloading. Above that,
                    // volleys one and two repeat through ShootingDelay and the third leads to
                    // reloading.
                    ShootCount++;
                    if (UIController.Instance.BossHpIndicatorImage.fillAmount <= 0.333f)
                    {
                        if (ShootCount == 1) SetTransition(Transition.VillageRiding);
                        else SetTransition(Transition.VillageReloading);
                    } 
                    else if (UIController.Instance.BossHpIndicatorImage.fillAmount <= 0.666f)
                    {
                        if (ShootCount == 1) SetTransition(Transition.VillageRiding);
                        else SetTransition(Transition.VillageReloading);
                    }
                    else if (ShootCount > 2) SetTransition(Transition.VillageReloading);
                    else
                    {
                        WatchConstraint.IsActive = true;
                        StartCoroutine(ShootingDelay());
                    }
                    return;
                case InvulnerableEventName:
                    // The Invulnerable event zeroes _damage and the Vulnerable event restores it,
                    // the reverse of what MakeVulnerable and MakeInvulnerable do.
                    _damage = 0;
                    return;
                case ReloadFinishedEventName:
                    return;
                case VulnerableEventName:
                    _damage = CachedDamage;
                    return;
                case RocketLaunchEventName:
                    RocketLaunched = true;
                    // Override mode lets the first rocket bone follow its GameObject instead of
                    // the animation once it launches.
                    RocketBones[0].mode = SkeletonUtilityBone.Mode.Override;
                    return;
                case DeathEvent:
                    Death();
                    return;
                case RocketParticlesEventName:
                    TailParticleGameObject.SetActive(true);
                    RocketParticleSystem.Play();
                    return;
            }
        }

        private IEnumerator ShootingDelay()
        {
            // Idles for TurnOutDelay, then restarts the volley the same way DoBeforeEntering does,
            // which fires the start and FirstShoot handlers again.
            AnimationSystem.AnimationState.SetAnimation(1, "01-Idle", true);
            yield return new WaitForSeconds(TurnOutDelay);
            var entry = AnimationSystem.AnimationState.SetAnimation(1, "03 - Shooting", false);
            entry.AttachmentThreshold = 1;
            entry.MixDuration = 0;
        }

        private float _lastDamage;

        public override void ApplyDamageWithDelay(int dmg, float delay)
        {
            // Hits closer than 0.3 s to the last accepted one are ignored, as are all hits while
            // not vulnerable; the delay argument is not read.
            if (Time.time - _lastDamage < 0.3f) return;
            if (!Vulnarable) return;
            // Hit points drop before the UI refresh, so the bar that ShootingFinished reads
            // already shows this hit.
            HitPoints -= dmg;
            _lastDamage = Time.time;
            UIController.Instance.UpdateBossHpIndicator();
            SoundEvent.Invoke("Hurt_", true, 1, 3);
            var entry = AnimationSystem.AnimationState.SetAnimation(2, "09 - Damage", false);
            entry.AttachmentThreshold = 1;
            entry.MixDuration = 0;
            // On the fatal hit the blink loop ends because Vulnarable is cleared, and death waits
            // for the Death event of "10 - Death". After this, SetTransition ignores all requests.
            if (HitPoints <= 0)
            {
                Vulnarable = false;
                AnimationSystem.AnimationState.SetAnimation(1, "10 - Death", false);
                StartCoroutine(DeathSound());
                SoundLoopEvent.Invoke("Idle", false);
                if (OnBossDiedDelegate != null)
                    OnBossDiedDelegate();
            }
            // Every accepted hit, the fatal one included, runs the white flash.
            StartCoroutine(Whitey(0.33f));
        }

        private IEnumerator DeathSound()
        {
            yield return new WaitForSeconds(1);
            SoundEvent.Invoke(DeathEvent, false, 0, 0);
        }

        private bool _whitey;
        private IEnumerator Whitey(float time)
        {
            _whitey = true;
            // Lerps the dark tint of each slot from white to black with a white light colour. With
            // time 0.33, at t = 0.165 the dark colour is mid grey 0.5. While it runs, _whitey
            // holds the blink colour at white.
            for (float t = 0; t < time; t += Time.deltaTime)
            {
                var col = new Color(1 - t/time, 1 - t / time, 1 - t/time, 1);
                foreach (Spine.Slot slot in AnimationSystem.skeleton.Slots)
                {
                    slot.r = 1;
                    slot.g = 1;
                    slot.b = 1;
                    slot.r2 = col.r;
                    slot.g2 = col.g;
                    slot.b2 = col.b;
                }
                yield return new WaitForEndOfFrame();
            }
            var nrmCol = new Color(0, 0, 0, 1);
            // The dark tint is reset to black after the loop.
            foreach (Spine.Slot slot in AnimationSystem.skeleton.Slots)
            {
                slot.r2 = nrmCol.r;
                slot.g2 = nrmCol.g;
                slot.b2 = nrmCol.b;
            }
            _whitey = false;
        }
        private void MakeFSM()
        {
            // Any state with a SawPlayer entry returns to shooting (ChasingPlayer). Only idle,
            // shooting and activated accept Idle, and only idle accepts Afk, the entry into the
            // drive-in. A transition missing from the current state's table is handled by
            // FSMSystem.
            var idle = new VillageBossIdleState(this);
            _idle = idle;
            idle.AddTransition(Transition.Idle, StateID.Idle);
            idle.AddTransition(Transition.SawPlayer, StateID.ChasingPlayer);
            idle.AddTransition(Transition.Afk, StateID.Afk);

            var shooting = new VillageBossTurretShootingState(this);
            shooting.AddTransition(Transition.Idle, StateID.Idle);
            shooting.AddTransition(Transition.SawPlayer, StateID.ChasingPlayer);
            shooting.AddTransition(Transition.VillageRocket, StateID.VillageRocket);
            shooting.AddTransition(Transition.VillageRiding, StateID.VillageRiding);
            shooting.AddTransition(Transition.VillageReloading, StateID.VillageReloading);

            var activate = new VillageBossActivatedState(this);
            activate.AddTransition(Transition.Idle, StateID.Idle);
            activate.AddTransition(Transition.SawPlayer, StateID.ChasingPlayer);

            var riding = new VillageBossRidingState(this);
            riding.AddTransition(Transition.SawPlayer, StateID.ChasingPlayer);
            riding.AddTransition(Transition.VillageReloading, StateID.VillageReloading);
            riding.AddTransition(Transition.VillageRocket, StateID.VillageRocket);

            var rocketing = new VillageBossRocketingState(this);
            rocketing.AddTransition(Transition.VillageRiding, StateID.VillageRiding);
            rocketing.AddTransition(Transition.SawPlayer, StateID.ChasingPlayer);

            var reloading = new VillageBossReloadingState(this);
            reloading.AddTransition(Transition.VillageRocket, StateID.VillageRocket);
            reloading.AddTransition(Transition.VillageRiding, StateID.VillageRiding);
            reloading.AddTransition(Transition.SawPlayer, StateID.ChasingPlayer);

            fsm = new FSMSystem();
            fsm.AddState(idle);
            fsm.AddState(shooting);
            fsm.AddState(activate);
            fsm.AddState(riding);
            fsm.AddState(rocketing);
            fsm.AddState(reloading);
        }

        public void CheckpointActivation()
        {
            // Only acts when the fight has already started: it refreshes the bar, stops the corn
            // rain, destroys flagged DamageObjectHolder objects and restarts shooting.
            if (IsActive)
            {
                UIController.Instance.UpdateBossHpIndicator();
                CornRainObject.SetActive(false);
                var holders = (DamageObjectHolder[]) FindObjectsOfType(typeof(DamageObjectHolder));
                foreach (DamageObjectHolder holder in holders) 
                {
                    if (holder.DestructionNeededOnLvlLoad) Destroy(holder.gameObject);
                }
                SetTransition(Transition.SawPlayer);
            }
        }
        public void Move(float normalizedHorizontalSpeed)
        {
            // Lerp clamps its factor at 1. Grounded with damping 20 and a 0.02 s frame, the factor
            // is 0.4, so from rest toward 0.1 × 4 = 0.4 the x speed becomes 0.16.
            float damping = Controller.isGrounded ? GroundDamping : InAirDamping;

            Velocity.x = Mathf.Lerp(Velocity.x, normalizedHorizontalSpeed * RunSpeed, Time.deltaTime * damping);

            // Above -0.5 gravity is plain; faster falls are scaled by (NotGroundedTime + 0.5)², so
            // a NotGroundedTime of 0.5 gives a factor of 1 and 1.5 gives 4.
            if (Velocity.y > -0.5) Velocity.y += Gravity * Time.deltaTime;
            else Velocity.y += Gravity * (NotGroundedTime + 0.5f)*(NotGroundedTime + 0.5f) *Time.deltaTime;

            Controller.move(Velocity * Time.deltaTime);
            // Taking back the controller's velocity keeps speeds cut by collisions.
            Velocity = Controller.velocity;
        }

        private void CheckForRide()
        {
            // A raid starts when the player is within 5 units and less than 3 units apart
            // vertically; MixDuration 0 snaps it onto track 3.
            if (Vector2.Distance(FSMCharacterControl.Instance.Transform.position, Transform.position) < 5 &&
                Mathf.Abs(FSMCharacterControl.Instance.Transform.position.y - Transform.position.y) < 3)
            {
                CurrentlyOnRade = true;
                var entry = AnimationSystem.AnimationState.SetAnimation(3, "12 - New Raid", false);
                entry.AttachmentThreshold = 1;
                entry.MixDuration = 0;
            }
        }

        public void MakeVulnerable()
        {
            // While vulnerable, _damage is zero; MakeInvulnerable restores it from CachedDamage,
            // and clearing Vulnarable ends VulnarableBlink.
            _damage = 0;
            Vulnarable = true;
            StartCoroutine(VulnarableBlink());
        }

        public void MakeInvulnerable()
        {
            _damage = CachedDamage;
            Vulnarable = false;
        }

        private void Death()
        {
            // Setting every IK, transform and path constraint mix to zero stops the constraints
            // from moving bones, so the physics parts below can drive them.
            var iks = AnimationSystem.skeleton.IkConstraints;
            for (int i = 0, n = iks.Count; i < n; i++) 
            {
                var ikConstraint = iks.Items[i];
                ikConstraint.mix = 0;
            }
            var transformConstraints = AnimationSystem.skeleton.transformConstraints;
            for (int i = 0, n = transformConstraints.Count; i < n; i++)
            {
                var tc = transformConstraints.Items[i];
                tc.rotateMix = 0;
                tc.scaleMix = 0;
                tc.shearMix = 0;
                tc.translateMix = 0;
            }
            var pathConstraints = AnimationSystem.skeleton.pathConstraints;
            for (int i = 0, n = pathConstraints.Count; i < n; i++)
            {
                var pc = pathConstraints.Items[i];
                pc.rotateMix = 0;
                pc.translateMix = 0;
            }
            foreach (var col in CollidersToEnalbeForDeath)
            {
                col.enabled = true;
                col.gameObject.layer = LayerMask.NameToLayer("IKColliders");
            }

            // Each part becomes a simulated dynamic body whose bone follows it. It gets an upward
            // impulse of 2 to 3 with up to 0.5 sideways, applied off-centre so the part also
            // spins.
            foreach (var rb in PartsToMove)
            {
                rb.bodyType = RigidbodyType2D.Dynamic;
                rb.GetComponent<SkeletonUtilityBone>().mode = SkeletonUtilityBone.Mode.Override;
                rb.simulated = true;
                rb.gravityScale = 1;
                rb.AddForceAtPosition(Vector2.up * Random.Range(2f, 3f) + Vector2.right * Random.Range(-0.5f, 0.5f), rb.transform.position + Vector3.one * Random.Range(-0.2f, 0.2f),ForceMode2D.Impulse);
            }
            StartCoroutine(Win());
        }

        public Collider2D[] CollidersToEnalbeForDeath;

        private IEnumerator Win()
        {
            // After 2 s, alpha fades from 1 to 0 over about one second on all boss materials
            // before the win screen.
            yield return new WaitForSeconds(2f);
            float t = 0;
            while (t < 1)
            {
                t += Time.deltaTime;
                _whiteColor = new Color(1, 1, 1, 1 - t);
                foreach (var material in BossMaterials)
                {
                    material.SetColor("_Color", _whiteColor);
                }
                yield return new WaitForEndOfFrame();
            }
            UIController.Instance.Win();
        }
        private IEnumerator VulnarableBlink()
        {
            float t = 0;
            SoundLoopEvent.Invoke("Vulnarable", true);
            while (gameObject.activeSelf && Vulnarable)
            {
                // Green and blue follow |cos(2.6 t)|, so the tint pulses between white and red
                // about every 1.21 s, held at white while a hit flash runs.
                _whiteColor.g = _whitey ? 1 : Mathf.Abs(Mathf.Cos(t * 2.6f));
                _whiteColor.b = _whitey ? 1 : Mathf.Abs(Mathf.Cos(t * 2.6f));
                foreach (var material in BossMaterials)
                {
                    material.SetColor("_Color", _whiteColor);
                }
                t += Time.deltaTime;
                
                yield return new WaitForEndOfFrame();
            }
            SoundLoopEvent.Invoke("Vulnarable", false);
            // After vulnerability ends, the loop sound stops and every material is restored to
            // white.
            _whiteColor = Color.white;
            foreach (var material in BossMaterials)
            {
                material.SetColor("_Color", _whiteColor);
            }
        }

        public IEnumerator ActivateShower()
        {
            AnimationSystem.AnimationState.SetAnimation(1, "01-Idle", true);
            float bombTimer = 0;
            CornRainObject.SetActive(true);
            float t = 0;
            // With the default 5 s, the bomb sound plays about three times, since the timer resets
            // after passing 1.466 s.
            while (t < CornRainTime)
            {
                yield return new WaitForEndOfFrame();
                t += Time.deltaTime;
                bombTimer += Time.deltaTime;
                if (bombTimer > 1.466f)
                {
                    SoundEvent.Invoke("Bomb_", true, 1, 3);
                    bombTimer = 0;
                }
            }
            CornRainObject.SetActive(false);
            yield return new WaitForSeconds(2);
            // Two seconds after the rain ends, the ride counter rises and the boss moves to
            // VillageRiding.
            RidesCount ++;
            SetTransition(Transition.VillageRiding);
        }

        private Color _whiteColor = new Color(1, 1, 1, 1);

        public void Activate()
        {
            StartCoroutine(Activation());
        }

        /// <summary>
        /// IsActive is set just before the Afk transition, so Update starts ticking the activated
        /// state from the next frame.
        /// </summary>
        private IEnumerator Activation()
        {
            yield return new WaitForSeconds(0.5f);
            IsActive = true;
            SetTransition(Transition.Afk);
            SoundEvent.Invoke("In", false, 0, 0);
            SoundLoopEvent.Invoke("Idle", true);
        }

        [HideInInspector] public int RidesCount;
        public int ShootCount;
        /// <summary>
        /// Restores white on every entry in BossMaterials, undoing the tint left by the blink or
        /// the fade.
        /// </summary>
        private void OnDestroy()
        {
            _whiteColor = Color.white;
            foreach (var material in BossMaterials)
            {
                material.SetColor("_Color", _whiteColor);
            }
        }
    }
}
