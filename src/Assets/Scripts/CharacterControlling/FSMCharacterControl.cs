/*
 * Drives the single player character: each frame it tracks ground contact, turns button presses
 * into one-shot flags and runs the current finite-state-machine state's Reason and then Act. The
 * states call back into Move, MoveWithInertia and SetTransition. Spine animation callbacks finish
 * timed actions: landing recovery, sword hits, overlay shots and the game-over reload. Trigger and
 * collision handlers from CharacterController2D collect pickups and save at checkpoints. They also
 * parent the character to elevators and fade the directional light in dark zones. Awake has to
 * build the state machine before Start requests the first transition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AdditionalObjects;
using Assets.Scripts.AdditionalObjects.Liana;
using Assets.Scripts.AdditionalObjects.Mushroom;
using Assets.Scripts.BezierLines;
using Assets.Scripts.FSM;
using Assets.Scripts.NPC;
using CnControls;
using CreativeSpore.SuperTilemapEditor;


using Rewired;

using Spine;
using Spine.Unity;

using UnityEngine;

using AnimationState = Spine.AnimationState;
using Event = Spine.Event;
using Light = UnityEngine.Light;

namespace Assets.Scripts.CharacterControlling {
    public class FSMCharacterControl : MonoBehaviour {
        [HideInInspector]
        public bool IsHittingInMovement;
        /// <summary>
        /// Not read anywhere in this class.
        /// </summary>
        public float OnIceActivatedCoeffitient;

        /// <summary>
        /// Holds the inspector value of InAirDamping, captured in Start, so code that changes
        /// InAirDamping can put it back.
        /// </summary>
        [HideInInspector]
        public float InitialInAirDamping;

        /// <summary>
        /// When true, Update skips the state's Reason and Act. Button edges are still registered
        /// and WasJumpPressed is still cleared every frame.
        /// </summary>
        public bool lockCharacterInput;

        [HideInInspector]
        public GameObject Soul1;
        [HideInInspector]
        public GameObject Soul2;
        [HideInInspector]
        public GameObject Soul3;
        /// <summary>
        /// RunSpeed as set in the inspector, captured in Start. IceInertiaSpeedAdjuster restores
        /// RunSpeed from it after ice momentum ends.
        /// </summary>
        [HideInInspector]
        public float cachedRunSpeed;
        [HideInInspector]
        public CharacterController2D Controller;

        /// <summary>
        /// Working velocity in units per second. Move adds damping and gravity to it, then replaces
        /// it with the controller's resolved velocity, so collisions zero the blocked components.
        /// </summary>
        [HideInInspector]
        public Vector3 Velocity;

        [HideInInspector]
        public bool BouncingSomeone;
        [HideInInspector]
        public float LastNpcJumpTime;

        private Vector2 _stickyDirectionOffset;
        private bool _upOffsetReached;
        /// <summary>
        /// Seconds since the controller last reported ground. Update resets it on every grounded
        /// frame, and the fall gravity in Move and MoveWithInertia grows with it.
        /// </summary>
        [HideInInspector]
        public float NotGroundedTime;

        /// <summary>
        /// Spawn point: the position in Awake, then the x and y of each checkpoint entered, with z
        /// kept.
        /// </summary>
        [HideInInspector]
        public Vector3 StartPosition;

        /// <summary>
        /// Incremented by each Bean trigger and written to PlayerPrefs at checkpoints.
        /// </summary>
        [HideInInspector]
        public int Beans;

        [HideInInspector]
        public BoxHolder BoxToMove;

        /// <summary>
        /// Found by name in Awake. MakeDark and MakeLight fade its intensity, and AddFx dims
        /// effects when it is low.
        /// </summary>
        private Light Directional;

        /// <summary>
        /// Material of the tilemap, fetched in Awake, that receives the _CharacterPosition vector.
        /// </summary>
        private Material TilesMaterial;

        [HideInInspector]
        public GameObject FxAnimPrefab;

        public SkeletonAnimation AnimationSystem;

        public SwordController Sword;

        public Transform GunBarrelTransform;
        public GameObject ShellPrefab;

        [HideInInspector]
        public FSMSystem Fsm;

        public CustomGroundConstraint LeftLegIkConstraint;
        public CustomGroundConstraint LeftFootIkConstraint;
        public CustomGroundConstraint RightLegIkConstraint;
        public CustomGroundConstraint RightFootIkConstraint;

        /// <summary>
        /// One-frame input flags. Update clears WasJumpPressed after the state has run;
        /// WasAttackPressed is set here but cleared elsewhere.
        /// </summary>
        [HideInInspector]
        public bool WasAttackPressed, WasJumpPressed, WasShootPressed, NpcJump;
        /// <summary>
        /// Kept in a field, unlike the other states, because it is created and registered like them
        /// but referenced by name in MakeFSM.
        /// </summary>
        private CharacterFightingState FightState;

        private Material _originalMaterial;

        public Material PlatformsMaterial;
        public Material AdditionalObjectsMaterial;

        [HideInInspector]
        public Liana LianaToHandle;

        [HideInInspector]
        public SplineWalker Platform;

        /// <summary>
        /// Copied from NotGroundedTime on every grounded frame before that is reset. On the first
        /// frame after 0.8 s in the air it is 0.8, and on the next grounded frame it is 0.
        /// </summary>
        [HideInInspector]
        public float LastNotGroundedTime;

        /// <summary>
        /// State the machine was in just before the latest SetTransition call.
        /// </summary>
        [HideInInspector]
        public StateID LastStateId;

        [HideInInspector]
        public Mushroom MushroomToHandle;

        public LayerMask PlatformsToClingMask;

        [HideInInspector]
        public SlowingDirtBuilder DirtBuilder;

        [HideInInspector]
        public STETilemap Map;

        [HideInInspector]
        public GameObject Spit;

        public delegate void OnPlayerDied();
        /// <summary>
        /// Not invoked by this class.
        /// </summary>
        public OnPlayerDied OnPlayerDiedDelegate;

        public delegate void OnDamageFromObject();
        /// <summary>
        /// Invoked by ApplyDamage only when damage with fromObject set is accepted by the current
        /// state.
        /// </summary>
        public OnDamageFromObject OnPlayerDiedFromObjectDelegate;

        public delegate void OnPlayerShoot();
        /// <summary>
        /// Invoked each time RegisterShootButton accepts a shot, before the shot starts.
        /// </summary>
        public OnPlayerShoot OnPlayerShootDelegate;

        public float NPCMovementOnHit = 6;

        public bool BlurOnShake = true;

        /// <summary>
        /// Passed straight to CameraFollowSquare.ShakeCamera together with the next two values
        /// whenever damage is accepted.
        /// </summary>
        public float BlurAmount = .3f;
        public float ShakeCameraAmount = 0.5f;
        public float ShakeCameraDuration = 0.003f;
        public bool HitInMovement = true;
        public Transform BodyBoneTransform;

        public float FightMoveSpeed = 4f;

        /// <summary>
        /// Minimum gap in seconds between accepted shots. The check is strictly greater, so a press
        /// at exactly ShootDelay after the last shot is ignored.
        /// </summary>
        public float ShootDelay = .3f;
        public float MicroDelayTime = .3f;

        /// <summary>
        /// Switched to Override while a shot animation runs and back to Follow when it ends or is
        /// interrupted.
        /// </summary>
        public SkeletonUtilityBone ShootArmBone;

        /// <summary>
        /// Vertical acceleration in units per second squared. It is negative, so adding it each
        /// frame pulls the velocity downward.
        /// </summary>
        public float Gravity = -25;
        public float RunSpeed = 8;

        /// <summary>
        /// Singleton set in Awake; a second instance destroys its own GameObject.
        /// </summary>
        public static FSMCharacterControl Instance;
        public float IceMaximumSpeed = 16;
        /// <summary>
        /// Grounded ice movement lerps toward IceMaximumSpeed with Time.deltaTime times this value
        /// as the factor, so small values change speed slowly.
        /// </summary>
        [Tooltip("Inertia influence. Lower value makes inetria harder.")]
        public float IceInertiaValue = 0.5f;
        /// <summary>
        /// Lerp factor per second for horizontal speed in Move: the ground value applies when
        /// grounded and InAirDamping otherwise.
        /// </summary>
        public float GroundDamping = 20;
        public float InAirDamping = 5;
        public float MushroomInAirDamping = 0.5f;
        public float JumpHeight = 3;

        /// <summary>
        /// Reset to 3 on difficulty 0 and checked for more than zero on difficulty 1 when the
        /// game-over animation ends.
        /// </summary>
        public int Lives = 3;
        public int HitPoints = 1;
        [HideInInspector]
        public Transform Transform;
        /// <summary>
        /// Cleared by other code to block horizontal motion. Move zeroes speeds beyond ±0.2 in a
        /// blocked direction; MoveWithInertia zeroes any nonzero speed.
        /// </summary>
        [HideInInspector]
        public bool CanMoveRight = true;
        [HideInInspector]
        public bool CanMoveLeft = true;
        [HideInInspector]
        public List<NPC.NPC> ChasingPlayerNpcs = new List<NPC.NPC>();

        public delegate void OnMushroomJump();
        public OnMushroomJump OnMushroomJumpDelegate;

        public delegate void OnFightUsed();
        public OnFightUsed OnFightUsedDelegate;

        public delegate void OnBoxedMove(float delta);
        public OnBoxedMove OnBoxedMoveDelegate;

        /// <summary>
        /// Starts as an empty lambda, so it can be invoked without a null check.
        /// </summary>
        public Action deathEvent = () => { };

        private float _damageBlinkDamp;


        /// <summary>
        /// The duplicate check returns before any event wiring, so a second instance never
        /// subscribes to its controller before being destroyed.
        /// </summary>
        private void Awake() {
            if (Instance == null) {
                Instance = this;
            }
            else {
                Destroy(gameObject);
                return;
            }
            Transform = transform;

            StartPosition = transform.position;
            Controller = GetComponent<CharacterController2D>();
            Controller.onControllerCollidedEvent += onControllerCollider;
            Controller.onTriggerEnterEvent += onTriggerEnterEvent;
            Controller.onTriggerExitEvent += onTriggerExitEvent;
            Controller.onTriggerStayEvent += onTriggerStayEvent;

            // Needs a scene object named "Directional light" with a Light; GameObject.Find returns
            // null otherwise and the GetComponent call throws.
            Directional = GameObject.Find("Directional light").GetComponent<Light>();

            // Needs an object tagged "Map" with an STETilemap; its material is the one that later
            // gets the character position.
            Map = GameObject.FindGameObjectWithTag("Map").GetComponent<STETilemap>();
            TilesMaterial = Map.Material;

            // Must run here rather than in Start, because Start immediately calls SetTransition,
            // which reads Fsm.
            MakeFSM();
        }

        private SoundAdditionalEvent _soundEvent;
        /// <summary>
        /// Creates the sound helper lazily but calls Initialize with this GameObject on every
        /// access, not only the first.
        /// </summary>
        public SoundAdditionalEvent SoundEvent {
            get {
                if (_soundEvent == null) {
                    _soundEvent = new SoundAdditionalEvent();
                }
                _soundEvent.Initialize(gameObject);
                return _soundEvent;
            }
        }
        private SoundLoopAdditionalEvent _soundLoopEvent;
        public SoundLoopAdditionalEvent SoundLoopEvent {
            get {
                if (_soundLoopEvent == null) {
                    _soundLoopEvent = new SoundLoopAdditionalEvent();
                }
                _soundLoopEvent.Initialize(gameObject);
                return _soundLoopEvent;
            }
        }

        /// <summary>
        /// Subscribes to the Spine animation state callbacks. They drive the landing recovery,
        /// sword activation, shots and the game-over reload below.
        /// </summary>
        private void Start() {
            AnimationSystem.state.Event += HandleAnimationEvent;
            AnimationSystem.state.Complete += HandleAnimationEnd;
            AnimationSystem.state.Interrupt += HandleAnimationInterrupt;
            AnimationSystem.state.Start += HandleAnimationStart;

    

            cachedRunSpeed = RunSpeed;
            InitialInAirDamping = InAirDamping;
            // Requests the idle transition, which the idle state maps to itself, so the machine
            // starts in idle with LastStateId recorded.
            SetTransition(Transition.CharacterIdle);
        }

        private bool _jumpButtonUsed = false;
        private bool _shootButtonUsed = false;
        private bool _swordButtonUsed = false;
        private void Update() {
            // While paused, nothing runs: ground time, input edges and the state logic are all
            // frozen.
            if (Time.timeScale == 0) {
                return;
            }
            if (Controller.isGrounded) {
                LastNotGroundedTime = NotGroundedTime;
                NotGroundedTime = 0;
                // Parents the character to an elevator it stands on, but only if it has no parent
                // yet, so an existing parent is left alone.
                if (Controller.GroundedTo != null && Controller.GroundedTo.tag.Equals("Elevator") && Transform.parent == null) {
                    Transform.SetParent(Controller.GroundedTo);
                }
            }
            else {
                // Clearing GroundedTo in the air makes StepHandle and the dirt-stretch event do
                // nothing until the character lands again.
                Controller.GroundedTo = null;
                NotGroundedTime += Time.deltaTime;
            }
            
            // Each button is edge-guarded by a flag, so its Register method fires once even if
            // GetButtonDown reports true on several consecutive frames. The flag rearms on the
            // first frame the button is not reported.
            if (CnInputManager.GetButtonDown("Jump") && !_jumpButtonUsed) {
                RegisterJumpButton();
                _jumpButtonUsed = true;
            }
            if (!CnInputManager.GetButtonDown("Jump") && _jumpButtonUsed) {
                _jumpButtonUsed = false;
            }

            if (CnInputManager.GetButtonDown("Sword") && !_swordButtonUsed) {
                RegisterFightButton();
                _swordButtonUsed = true;
            }
            if (!CnInputManager.GetButtonDown("Sword") && _swordButtonUsed) {
                _swordButtonUsed = false;
            }

            if (CnInputManager.GetButtonDown("Shoot") && !_shootButtonUsed) {
                RegisterShootButton();
                _shootButtonUsed = true;
            }
            if (!CnInputManager.GetButtonDown("Shoot") && _shootButtonUsed) {
                _shootButtonUsed = false;
            }

            // Unlike the three buttons above, Use has no guard and forwards every reported frame
            // to the UI.
            if(CnInputManager.GetButtonDown("Use")) {
                UIController.Instance.Action();
            }

            if (!lockCharacterInput) {
                // Reason may change the current state, so Act then runs on the state just entered
                // in the same frame.
                Fsm.CurrentState.Reason();
                Fsm.CurrentState.Act();
            }

            // Cleared after the state logic, so a jump press is visible to Reason and Act for
            // exactly one frame.
            WasJumpPressed = false;

            // Rotation is forced back to identity every frame; facing is expressed only through
            // the sign of the scale.
            Transform.rotation = Quaternion.identity;
        }
        private void OnApplicationQuit() {
            // Resets the shared character-position vector on all three materials to the origin
            // when the application quits.
            TilesMaterial.SetVector("_CharacterPosition", new Vector3(0, 0, 0));
            AdditionalObjectsMaterial.SetVector("_CharacterPosition", new Vector3(0, 0, 0));
            PlatformsMaterial.SetVector("_CharacterPosition", new Vector3(0, 0, 0));
        }
        /// <summary>
        /// Same reset as on quit, but each material is null-checked because it may already be gone
        /// during teardown.
        /// </summary>
        private void OnDestroy() {
            if (TilesMaterial != null) {
                TilesMaterial.SetVector("_CharacterPosition", new Vector3(0, 0, 0));
            }
            if (AdditionalObjectsMaterial != null) {
                AdditionalObjectsMaterial.SetVector("_CharacterPosition", new Vector3(0, 0, 0));
            }
            if (PlatformsMaterial != null) {
                PlatformsMaterial.SetVector("_CharacterPosition", new Vector3(0, 0, 0));
            }
        }

        public void SetTransition(Transition t) {
            // Records the outgoing state before the transition, so states can check where they
            // came from.
            LastStateId = Fsm.CurrentStateID;
            Fsm.PerformTransition(t);
        }

        /// <summary>
        /// Builds every character state, giving each one the transitions it may take. A transition
        /// missing from a state's list makes GetOutputState return StateID.None. This is how
        /// RegisterShootButton and ApplyDamage refuse actions. For example, the damaged state lists
        /// only Idle, so further damage is ignored while damaged. The shooting state has no damage
        /// transition, so the character cannot be hurt mid-shot.
        /// </summary>
        private void MakeFSM() {
            CharacterIdleState characterIdleState = new CharacterIdleState(this);
            characterIdleState.AddTransition(Transition.CharacterIdle, StateID.CharacterIdle);
            characterIdleState.AddTransition(Transition.CharacterRun, StateID.CharacterRun);
            characterIdleState.AddTransition(Transition.CharacterDmgd, StateID.CharacterDmgd);
            characterIdleState.AddTransition(Transition.CharacterJump, StateID.CharacterJump);
            characterIdleState.AddTransition(Transition.CharacterFight, StateID.CharacterFight);
            characterIdleState.AddTransition(Transition.CharacterShoot, StateID.CharacterShoot);
            characterIdleState.AddTransition(Transition.CharacterLadder, StateID.CharacterLadder);
            characterIdleState.AddTransition(Transition.CharacterMushroom, StateID.CharacterMushroom);
            characterIdleState.AddTransition(Transition.CharacterSpit, StateID.CharacterSpit);
            characterIdleState.AddTransition(Transition.CharacterSlowingDirt, StateID.CharacterSlowingDirt);
            characterIdleState.AddTransition(Transition.CharacterBoxHandle, StateID.CharacterBoxHandle);
            characterIdleState.AddTransition(Transition.CharacterIce, StateID.CharacterIce);

            CharacterRunningState characterRunningState = new CharacterRunningState(this);
            characterRunningState.AddTransition(Transition.CharacterIdle, StateID.CharacterIdle);
            characterRunningState.AddTransition(Transition.CharacterJump, StateID.CharacterJump);
            characterRunningState.AddTransition(Transition.CharacterDmgd, StateID.CharacterDmgd);
            characterRunningState.AddTransition(Transition.CharacterShoot, StateID.CharacterShoot);
            characterRunningState.AddTransition(Transition.CharacterFight, StateID.CharacterFight);
            characterRunningState.AddTransition(Transition.CharacterBoxHandle, StateID.CharacterBoxHandle);
            characterRunningState.AddTransition(Transition.CharacterLiana, StateID.CharacterLiana);
            characterRunningState.AddTransition(Transition.CharacterMushroom, StateID.CharacterMushroom);
            characterRunningState.AddTransition(Transition.CharacterSlowingDirt, StateID.CharacterSlowingDirt);
            characterRunningState.AddTransition(Transition.CharacterIce, StateID.CharacterIce);
            characterRunningState.AddTransition(Transition.CharacterSpit, StateID.CharacterSpit);

            CharacterJumpingState characterJumpingState = new CharacterJumpingState(this);
            characterJumpingState.AddTransition(Transition.CharacterIdle, StateID.CharacterIdle);
            characterJumpingState.AddTransition(Transition.CharacterDmgd, StateID.CharacterDmgd);
            characterJumpingState.AddTransition(Transition.CharacterClimb, StateID.CharacterClimb);
            characterJumpingState.AddTransition(Transition.CharacterJump, StateID.CharacterJump);
            characterJumpingState.AddTransition(Transition.CharacterLiana, StateID.CharacterLiana);
            characterJumpingState.AddTransition(Transition.CharacterMushroom, StateID.CharacterMushroom);
            characterJumpingState.AddTransition(Transition.CharacterShoot, StateID.CharacterShoot);
            characterJumpingState.AddTransition(Transition.CharacterIce, StateID.CharacterIce);
            characterJumpingState.AddTransition(Transition.CharacterSpit, StateID.CharacterSpit);

            CharacterDamagedState characterDamagedState = new CharacterDamagedState(this);
            characterDamagedState.AddTransition(Transition.CharacterIdle, StateID.CharacterIdle);

            CharacterShootingState characterShootingState = new CharacterShootingState(this);
            characterShootingState.AddTransition(Transition.CharacterIdle, StateID.CharacterIdle);
            characterShootingState.AddTransition(Transition.CharacterJump, StateID.CharacterJump);
            FightState = new CharacterFightingState(this);
            FightState.AddTransition(Transition.CharacterIdle, StateID.CharacterIdle);
            FightState.AddTransition(Transition.CharacterDmgd, StateID.CharacterDmgd);
            FightState.AddTransition(Transition.CharacterRun, StateID.CharacterRun);
            FightState.AddTransition(Transition.CharacterIce, StateID.CharacterIce);

          
            CharacterClimbingState characterClimbingState = new CharacterClimbingState(this);
            characterClimbingState.AddTransition(Transition.CharacterIdle, StateID.CharacterIdle);
            characterClimbingState.AddTransition(Transition.CharacterDmgd, StateID.CharacterDmgd);

            CharacterBoxHandlingState characterBoxHandlingState = new CharacterBoxHandlingState(this);
            characterBoxHandlingState.AddTransition(Transition.CharacterIdle, StateID.CharacterIdle);
            characterBoxHandlingState.AddTransition(Transition.CharacterJump, StateID.CharacterJump);
            characterBoxHandlingState.AddTransition(Transition.CharacterDmgd, StateID.CharacterDmgd);

            CharacterLianaState characterLianaState = new CharacterLianaState(this);
            characterLianaState.AddTransition(Transition.CharacterIdle, StateID.CharacterIdle);
            characterLianaState.AddTransition(Transition.CharacterJump, StateID.CharacterJump);
            characterLianaState.AddTransition(Transition.CharacterClimb, StateID.CharacterClimb);
            characterLianaState.AddTransition(Transition.CharacterDmgd, StateID.CharacterDmgd);

            CharacterMushroomState characterMushroomState = new CharacterMushroomState(this);
            characterMushroomState.AddTransition(Transition.CharacterJump, StateID.CharacterJump);
            characterMushroomState.AddTransition(Transition.CharacterIdle, StateID.CharacterIdle);
            characterMushroomState.AddTransition(Transition.CharacterDmgd, StateID.CharacterDmgd);
            characterMushroomState.AddTransition(Transition.CharacterMushroom, StateID.CharacterMushroom);
            characterMushroomState.AddTransition(Transition.CharacterLiana, StateID.CharacterLiana);
            characterMushroomState.AddTransition(Transition.CharacterClimb, StateID.CharacterClimb);
            characterMushroomState.AddTransition(Transition.CharacterShoot, StateID.CharacterShoot);

            CharacterSlowingDirtState characterSlowingDirtState = new CharacterSlowingDirtState(this);
            characterSlowingDirtState.AddTransition(Transition.CharacterIdle, StateID.CharacterIdle);
            characterSlowingDirtState.AddTransition(Transition.CharacterRun, StateID.CharacterRun);
            characterSlowingDirtState.AddTransition(Transition.CharacterJump, StateID.CharacterJump);
            characterSlowingDirtState.AddTransition(Transition.CharacterDmgd, StateID.CharacterDmgd);
            characterSlowingDirtState.AddTransition(Transition.CharacterFight, StateID.CharacterFight);
            characterSlowingDirtState.AddTransition(Transition.CharacterShoot, StateID.CharacterShoot);
            characterSlowingDirtState.AddTransition(Transition.CharacterBoxHandle, StateID.CharacterBoxHandle);

            // The ice state jumps through JumpIce rather than Jump, while the ice jump state can
            // return to either the ice state or the regular jump.
            CharacterIceState characterIceState = new CharacterIceState(this);
            characterIceState.AddTransition(Transition.CharacterIdle, StateID.CharacterIdle);
            characterIceState.AddTransition(Transition.CharacterJumpIce, StateID.CharacterJumpIce);
            characterIceState.AddTransition(Transition.CharacterShoot, StateID.CharacterShoot);
            characterIceState.AddTransition(Transition.CharacterFight, StateID.CharacterFight);
            characterIceState.AddTransition(Transition.CharacterDmgd, StateID.CharacterDmgd);

            CharacterSpittedState characterSpittedState = new CharacterSpittedState(this);
            characterSpittedState.AddTransition(Transition.CharacterIdle, StateID.CharacterIdle);
            characterSpittedState.AddTransition(Transition.CharacterDmgd, StateID.CharacterDmgd);

            CharacterJumpingIceState characterJumpingIceState = new CharacterJumpingIceState(this);
            characterJumpingIceState.AddTransition(Transition.CharacterIdle, StateID.CharacterIdle);
            characterJumpingIceState.AddTransition(Transition.CharacterDmgd, StateID.CharacterDmgd);
            characterJumpingIceState.AddTransition(Transition.CharacterClimb, StateID.CharacterClimb);
            characterJumpingIceState.AddTransition(Transition.CharacterLiana, StateID.CharacterLiana);
            characterJumpingIceState.AddTransition(Transition.CharacterMushroom, StateID.CharacterMushroom);
            characterJumpingIceState.AddTransition(Transition.CharacterShoot, StateID.CharacterShoot);
            characterJumpingIceState.AddTransition(Transition.CharacterIce, StateID.CharacterIce);
            characterJumpingIceState.AddTransition(Transition.CharacterJump, StateID.CharacterJump);

            // Idle is added first; the remaining states follow in declaration order.
            Fsm = new FSMSystem();
            Fsm.AddState(characterIdleState);
            Fsm.AddState(characterRunningState);
            Fsm.AddState(characterJumpingState);
            Fsm.AddState(characterDamagedState);
            Fsm.AddState(FightState);
            Fsm.AddState(characterShootingState);
            Fsm.AddState(characterClimbingState);
            Fsm.AddState(characterBoxHandlingState);
            Fsm.AddState(characterLianaState);
            Fsm.AddState(characterMushroomState);
            Fsm.AddState(characterSlowingDirtState);
            Fsm.AddState(characterIceState);
            Fsm.AddState(characterSpittedState);
            Fsm.AddState(characterJumpingIceState);
        }

        private void HandleAnimationStart(TrackEntry entry) {
            
            // When an animation whose name contains "22" starts, the arm bone stops following the
            // skeleton and is pointed along world right.
            if (entry.animation.name.Contains("22")) {
                ShootArmBone.mode = SkeletonUtilityBone.Mode.Override;
                ShootArmBone.transform.right = Vector3.right;
            }
        }

        private void HandleAnimationEnd(TrackEntry entry) {
            // A finished jump animation hands over to the looping fall animation on track 0.
            if (entry.animation.name.Contains("jump")) {
                AnimationSystem.AnimationState.SetAnimation(0, "06_fall_loop", true);
            }
            else if (entry.animation.name.Contains("08")) {
                // Moves the root to one unit above the body bone. It then snaps to the ground only
                // if Map-layer ground lies within two units below, or the character rides a
                // parent.
                Transform.position = BodyBoneTransform.position + Vector3.up;                
                var mask = (LayerMask)(1 << LayerMask.NameToLayer("Map"));
                if (Physics2D.Raycast(Transform.position, Vector2.down, 2, mask) || Transform.parent != null) {
                    Controller.warpToGrounded();
                }
                AnimationSystem.AnimationState.SetAnimation(0, "01_idle", true);

                NotGroundedTime = 0;
                WasJumpPressed = false;
                Velocity = Vector3.zero;
                // Marks the controller as grounded and advances the skeleton by 0.1 s, so the idle
                // pose applies this frame before the state returns to idle.
                Controller.collisionState.below = true;
                AnimationSystem.Update(.1f);

                SetTransition(Transition.CharacterIdle);
            }
            else if (entry.animation.Name.Contains("hit")) {
                Sword.IsActive = false;

                // WasHitted is read before it is cleared, so the fight state receives whether this
                // swing hit something.
                var senadPowertupFlag = Sword.WasHitted;

                if (Fsm.CurrentState.ID == StateID.CharacterFight) {
                    Fsm.CurrentState.SingleAction(senadPowertupFlag);
                }
                Sword.WasHitted = false;
                // In the ice state, the skating loop is restored after a sword swing.
                if (Fsm.CurrentState.ID == StateID.CharacterIce) {
                    AnimationSystem.AnimationState.SetAnimation(0, "11_ice_skating", true);
                }
            }
            else if (entry.animation.name.Contains("22")) {
                // Ends the overlay shot: clearing _shooting lets RegisterShootButton accept new
                // shots, track 2 is emptied and the arm bone follows the skeleton again.
                _shooting = false;
                AnimationSystem.state.GetCurrent(2);
                AnimationSystem.state.ClearTrack(2);
                ShootArmBone.mode = SkeletonUtilityBone.Mode.Follow;
            } else if (entry.animation.name.Contains("23")) {
                // Chooses what happens after this animation from the stored difficulty. 0 refills
                // Lives to 3 and reloads. 1 reloads only while Lives is above zero and otherwise
                // shows the loss screen. 2 always shows it. Any other value does nothing.
                var difficulty = InfoLoadManager.Instance.OurInfo.Difficulty;
                switch (difficulty) {
                    case 0: {
                        Lives = 3;
                        // Restores normal time scale before reloading the saved game.
                        Time.timeScale = 1;
                        SaveLoadMenu.Instance.LoadGame(false);
                        break;
                    }
                    case 1: {
                        if(Lives > 0) {
                            Time.timeScale = 1;
                            SaveLoadMenu.Instance.LoadGame(false);
                        } else {
                            UIController.Instance.Lost();
                        }
                        break;
                    }
                    case 2:
                        UIController.Instance.Lost();
                        break;
                }
            }
        }
        /// <summary>
        /// Interruptions get the same cleanup as normal endings; otherwise the sword could stay
        /// active or _shooting stay true and block all later shots.
        /// </summary>
        private void HandleAnimationInterrupt(TrackEntry entry) {
            if (entry.animation.Name.Contains("hit")) {
                Sword.IsActive = false;
            } else if (entry.animation.name.Contains("22")) {
                _shooting = false;
                AnimationSystem.state.GetCurrent(2);
                AnimationSystem.state.ClearTrack(2);
                ShootArmBone.mode = SkeletonUtilityBone.Mode.Follow;
            }
        }

        /// <summary>
        /// Event names chosen in the inspector and matched by name against incoming Spine events.
        /// </summary>
        [SpineEvent] public string SwordActivateEvent;
        [SpineEvent] public string SwordDeactivateEvent;
        [SpineEvent] public string ShootEventName;
        [SpineEvent] public string StepEventName;
        [SpineEvent] public string DirtStretchEventName;
        private void HandleAnimationEvent(TrackEntry entry, Event e) {
            // Step sounds are checked separately from the chain below, so a step event is handled
            // whatever else matches.
            if(e.data.name.Equals(StepEventName)) {
                StepHandle();
            }

            if (e.data.name.Equals(SwordActivateEvent)) {
                Sword.IsActive = true;
            } else if(e.data.name.Equals(SwordDeactivateEvent)) {
                Sword.IsActive = false;
            } else if (e.data.name.Equals(ShootEventName)) {
                // Spawns a shell at the gun barrel. Its direction and horizontal scale take the
                // sign of the character's scale, so it flies and faces the way the character
                // faces.
                SoundEvent.Invoke("Shot", false, 0, 0);
                var shell = Instantiate(ShellPrefab, GunBarrelTransform.position, Quaternion.identity).GetComponent<PlayerShell>();
                shell.Direction = new Vector2(Transform.lossyScale.x, 0);
                shell.Transform.localScale = new Vector3(Transform.localScale.x, 1, 1);
            } else if(e.data.name.Equals(DirtStretchEventName)) {
                // Dirt stretching needs ground and a dirt builder; in the air or without one, the
                // event is ignored.
                if(Controller.GroundedTo == null) {
                    return;
                }
                if (DirtBuilder != null) {
                    // Multiplying by the scale sign picks the leg further in the facing direction.
                    // Facing left (scale -1) with the right leg at x=2 and the left at x=3: -2 >
                    // -3, so the right leg, the one further left, is used.
                    if((RightLegIkConstraint.Transform.position.x * Transform.lossyScale.x) > (LeftLegIkConstraint.Transform.position.x * Transform.lossyScale.x) ) {
                        DirtBuilder.SetDirtTo(RightFootIkConstraint.Transform, RightLegIkConstraint.Transform);
                    } else {
                        DirtBuilder.SetDirtTo(LeftFootIkConstraint.Transform, LeftLegIkConstraint.Transform);
                    }     
                }
            }
        }

        public void RegisterJumpButton() {
            WasJumpPressed = true;
        }

        private float _lastShootTime;
        private bool _shooting;

        /// <summary>
        /// A shot is accepted only when three things hold: the current state has a shoot
        /// transition, no overlay shot is running and more than ShootDelay has passed. With
        /// ShootDelay 0.3 and a shot at t=1.0, a press at 1.25 is ignored and one at 1.31 is
        /// accepted.
        /// </summary>
        public void RegisterShootButton() {
            if (Fsm.CurrentState.GetOutputState(Transition.CharacterShoot) != StateID.None
                && !_shooting
                && Time.time - _lastShootTime > ShootDelay) {

                OnPlayerShootDelegate?.Invoke();

                _lastShootTime = Time.time;
                // From idle, the full shooting state takes over. In any other state, a hand-only
                // animation is overlaid on track 2 with zero mix, so the body animation keeps
                // playing.
                if (Fsm.CurrentStateID == StateID.CharacterIdle) {
                    SetTransition(Transition.CharacterShoot);
                } else {
                    _lastShootTime = Time.time;
                    _shooting = true;
                    TrackEntry trackEntry = AnimationSystem.AnimationState.SetAnimation(2, "22_shot_running_hand_only", false);
                    trackEntry.AttachmentThreshold = 0;
                    trackEntry.MixDuration = 0;
                }
            }
        }
        /// <summary>
        /// Raises the attack flag and notifies listeners on every press, whatever the current
        /// state.
        /// </summary>
        public void RegisterFightButton() {
            WasAttackPressed = true;

            OnFightUsedDelegate?.Invoke();
        }

        public void Move(float normalizedHorizontalSpeed) {
            // Lerps toward the target speed by Time.deltaTime times the damping. At GroundDamping
            // 20 and 0.016 s, each frame closes 32% of the gap, so from rest toward 8 the first
            // frame gives 2.56. Mathf.Lerp clamps its factor, so a long frame reaches the target
            // at once.
            var damp = Controller.isGrounded ? GroundDamping : InAirDamping;
            Velocity.x = Mathf.Lerp(Velocity.x, normalizedHorizontalSpeed * RunSpeed, Time.deltaTime * damp);

            // Above -0.5 plain gravity applies. Once falling faster, gravity is scaled by
            // (NotGroundedTime + 0.5) squared. After 1 s airborne that is 2.25, giving -56.25 at
            // Gravity -25; right after leaving the ground it is only 0.25.
            if(Velocity.y > -0.5f) {
                Velocity.y += Gravity * Time.deltaTime;
            } else {
                Velocity.y += Gravity * (NotGroundedTime + 0.5f) * (NotGroundedTime + 0.5f) * Time.deltaTime;
            }

            var mask = (LayerMask)(1 << LayerMask.NameToLayer("Map"));
            var velocity = (Vector2)Transform.TransformDirection(Velocity);
            
            // A Map-layer wall within 0.4 units along the horizontal motion stops horizontal speed
            // before the controller moves.
            if (Physics2D.Raycast(new Vector2(Transform.position.x, Transform.position.y), new Vector2(Velocity.x, 0), 0.4f, mask)) {
                Velocity.x = 0;
            }

            if ((Velocity.x > 0.2f && !CanMoveRight) ||
                (Velocity.x < -0.2f && !CanMoveLeft)) {
                Velocity.x = 0f;
            }

            // Box handling and fighting keep their facing. Elsewhere the global scale flips only
            // when the input direction disagrees with the current facing.
            if (Fsm.CurrentStateID != StateID.CharacterBoxHandle && Fsm.CurrentStateID != StateID.CharacterFight) {
                if (normalizedHorizontalSpeed > 0 && Transform.lossyScale.x < 0) {
                    Utils.SetGlobalScale(Transform, new Vector3(1, 1, 1));
                }
                if (normalizedHorizontalSpeed < 0 && Transform.lossyScale.x > 0) {
                    Utils.SetGlobalScale(Transform, new Vector3(-1, 1, 1));
                }
            }

            Controller.move(Velocity * Time.deltaTime);

            // The controller's resolved velocity replaces the working one, so landing or hitting a
            // wall zeroes that component for the next frame.
            Velocity = Controller.velocity;
        }

        /// <summary>
        /// Ice movement. In the air it defers entirely to Move, so air control works as usual.
        /// </summary>
        public void MoveWithInertia(float normalizedHorizontalSpeed) {
            if (!Controller.isGrounded) {
                Move(normalizedHorizontalSpeed);
                return;
            }
            // With no input the speed is left unchanged and the character keeps sliding. At
            // IceInertiaValue 0.5 and 0.016 s, a push from rest toward 16 gains only 0.128 in the
            // first frame.
            if (normalizedHorizontalSpeed != 0) {
                Velocity.x = Mathf.Lerp(Velocity.x, normalizedHorizontalSpeed * IceMaximumSpeed, Time.deltaTime * IceInertiaValue);
            }

            if (Velocity.y > -0.5f) {
                Velocity.y += Gravity * Time.deltaTime;
            } else {
                Velocity.y += Gravity * (NotGroundedTime + 0.5f) * (NotGroundedTime + 0.5f) * Time.deltaTime;
            }
            var mask = (LayerMask)(1 << LayerMask.NameToLayer("Map"));
            var velocity = (Vector2)Transform.TransformDirection(Velocity);
            if (Physics2D.Raycast(new Vector2(Transform.position.x, Transform.position.y), new Vector2(Velocity.x, 0), 0.4f, mask)) {
                Velocity.x = 0;
            }

            // Blocks any nonzero speed in a forbidden direction, a stricter rule than Move's ±0.2
            // band. No facing flip happens on ice.
            if ((Velocity.x > 0f && !CanMoveRight) ||
                (Velocity.x < 0f && !CanMoveLeft)) {
                Velocity.x = 0f;
            }
            // Unlike Move, only the vertical speed is copied back from the controller, so the
            // sliding speed carries over between frames while the ground stops the fall.
            Controller.move(Velocity * Time.deltaTime);
            Velocity.y = Controller.velocity.y;
        }

        /// <summary>
        /// Carries ice momentum into later movement by setting RunSpeed to the current horizontal
        /// speed. It waits frame by frame while airborne or in the ice or jump state, and restores
        /// the inspector speed once grounded in any other state. Leaving ice at 12 with RunSpeed 8,
        /// a jump keeps 12 until landing elsewhere.
        /// </summary>
        public IEnumerator IceInertiaSpeedAdjuster() {
            RunSpeed = Mathf.Abs(Velocity.x);
            while (!Controller.isGrounded ||
                  (Fsm.CurrentStateID == StateID.CharacterIce || Fsm.CurrentStateID == StateID.CharacterJump)) {
                yield return new WaitForEndOfFrame();
            }
            RunSpeed = cachedRunSpeed;
        }
        /// <summary>
        /// Picks a step sound from the ground object's tag first, then from the current chapter.
        /// Chapters outside 1 to 5 play nothing, and so does having no ground.
        /// </summary>
        public void StepHandle() {
            if (Controller.GroundedTo == null) {
                return;
            }
            if (Controller.GroundedTo.tag.Equals("Tree") || Controller.GroundedTo.tag.Equals("Elevator")) {
                SoundEvent.Invoke("Step_Wood_", true, 1, 5);
                return;
            } else if (Controller.GroundedTo.tag.Equals("Metal")) {
                SoundEvent.Invoke("Step_Metal_", true, 1, 2);
                return;
            }
            switch (InfoLoadManager.Instance.CurrentChapter) {
                case 1:
                    SoundEvent.Invoke("Step_Grass_", true, 1, 4);
                    break;
                case 2:
                    SoundEvent.Invoke("Step_Ground_", true, 1, 5);
                    break;
                case 3:
                    SoundEvent.Invoke("Step_Sand_", true, 1, 5);
                    break;
                case 4:
                    SoundEvent.Invoke("Step_Ground_", true, 1, 5);
                    break;
                case 5:
                    SoundEvent.Invoke("Step_Snow_", true, 1, 5);
                    break;
            }
        }

        #region Actions Activation

        /// <summary>
        /// Starts the timed push below, independent of the state machine; any movement the current
        /// state applies in the same frame happens as well.
        /// </summary>
        public void DashActivation(float time, float dir) {
            StartCoroutine(Dash(time, dir));
        }

        /// <summary>
        /// Calls Move with the fixed direction once per frame until the summed frame times reach
        /// the given time; a time of zero or less moves nothing.
        /// </summary>
        private IEnumerator Dash(float time, float dir) {
            var t = 0f;
            while (t < time) {
                Move(dir);
                t += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
        }

        #endregion

        #region Damage & Death

        public void ApplyDamage(int damage, bool fromObject = false) {
            // While that cheat flag is set, every damage call is ignored, including its camera
            // shake and delegate.
            if(GALRORENCheater.immortality) {
                return;
            }
            // Damage is accepted only if the current state has a damage transition, so states
            // without one, such as shooting or damaged itself, shrug it off.
            if (Fsm.CurrentState.GetOutputState(Transition.CharacterDmgd) != StateID.None) {
                // The shake is skipped while camera movement is blocked, but the damaged state is
                // still entered.
                if (!CameraFollowSquare.Instance.MovementBlocked) {
                    CameraFollowSquare.Instance.ShakeCamera(ShakeCameraAmount, ShakeCameraDuration, BlurOnShake, BlurAmount, false);
                }
                SetTransition(Transition.CharacterDmgd);
                if (fromObject) {
                    OnPlayerDiedFromObjectDelegate?.Invoke();
                }
            }

        }
        #endregion



        /// <summary>
        /// Touching a solid collider tagged Dark starts the fade to darkness by name, so MakeLight
        /// can stop it by name.
        /// </summary>
        private void onControllerCollider(RaycastHit2D hit) {
            if (hit.transform.CompareTag("Dark")) {
                StartCoroutine("MakeDark");
            }
        }

        /// <summary>
        /// Called every frame of overlap, so interactable objects are re-activated and elevators
        /// re-parent the character while in contact; world position is kept.
        /// </summary>
        private void onTriggerStayEvent(Collider2D col) {
            if (col.CompareTag("Interactable Objects")) {
                var objecTo = col.transform.GetComponent<InteractableObj>();
                objecTo.Active();
            } else if (col.CompareTag("Elevator")) {
                Platform = col.GetComponent<SplineWalker>();
                Transform.SetParent(col.transform, true);
            }
        }

        /// <summary>
        /// Handles the first contact with a trigger; the tags are checked as an else-if chain, so
        /// each collider triggers at most one reaction.
        /// </summary>
        private void onTriggerEnterEvent(Collider2D col) {
            if (col.CompareTag("Bean")) {
                Destroy(col.gameObject);
                SoundEvent.Invoke("Seed_Pick", false, 0, 0);
                Beans++;
            } else if (col.CompareTag("Checkpoint")) {
                // Only x and y move to the checkpoint; z keeps its previous value.
                StartPosition.x = col.gameObject.transform.position.x;
                StartPosition.y = col.gameObject.transform.position.y;
                // The bean count is stored before the game save.
                PlayerPrefs.SetInt("BeanValue", Beans);
                SaveLoadMenu.Instance.SaveGame(false);

                // Animated checkpoints play their reached animation and need a ParticlesAnable for
                // the burst; they keep their collider, so entering again saves again. Others
                // disable their BoxCollider2D so they fire once.
                if (col.GetComponent<Animator>() != null) {
                    col.GetComponent<Animator>().Play("CheckpointArrowReached");
                    col.GetComponent<ParticlesAnable>().ParticleEnable(new Vector3(Transform.position.x + Transform.lossyScale.x * 0.5f, Transform.position.y, 0));
                } else {
                    col.GetComponent<BoxCollider2D>().enabled = false;
                }
                var checkpointHolder = col.GetComponent<CheckpointHolder>();
                if (checkpointHolder != null) {
                    checkpointHolder.AnimateInitiation();
                }
            } else if (col.CompareTag("Finish")) {
                UIController.Instance.Win();
                Destroy(col); //потому что герой прилипал к тригеру и не мог перейти на следующий уровень
            } else if (col.gameObject.CompareTag("Dark")) {
                StartCoroutine("MakeDark");
            } else if (col.CompareTag("Interactable Objects")) {
                var objecTo = col.transform.GetComponent<InteractableObj>();
                objecTo.Active();
            }
            else if(col.CompareTag("Soul")) {
                var soul = col.GetComponent<CoinSoul>();
                // The WasCollected guard stops a second enter event from counting the soul twice
                // before the deferred Destroy removes it.
                if (!soul.WasCollected) {
                    SoundEvent.Invoke("Soul_", true, 1, 7);
                    soul.WasCollected = true;
                    UIController.Instance.AddSouls(1);
                    UIController.Instance.BounceSoulsCounter();
                    Destroy(col.gameObject);
                }
            }    
            else if (col.CompareTag("Elevator")) {
                Platform = col.GetComponent<SplineWalker>();
                Transform.SetParent(col.transform, true);
            }
        }

        private void onTriggerExitEvent(Collider2D col) {
           
            if (col.CompareTag("Interactable Objects")) {
                var objecTo = col.transform.GetComponent<InteractableObj>();
                objecTo.Inactive();
            }

            // Leaving one dark trigger brightens only if the capsule overlaps no other Dark-tagged
            // trigger on the Collectible layer. Only the first five overlaps returned are
            // examined.
            if (col.CompareTag("Dark")) {
                var filter = new ContactFilter2D();
                var mask = (LayerMask)(1 << LayerMask.NameToLayer("Collectible"));
                filter.useDepth = false;
                filter.useTriggers = true;
                filter.useLayerMask = true;
                filter.SetLayerMask(mask);
                var res = new Collider2D[5];
                Controller.CapsuleCollider.OverlapCollider(filter, res);
                var nextDarkInRange = false;
                foreach (var collider2D in res) {
                    if (collider2D != null) {
                        if (collider2D.tag.Equals("Dark")) {
                            nextDarkInRange = true;
                            break;
                        }
                    }
                }
                if (!nextDarkInRange) {
                    StartCoroutine("MakeLight");
                }
            }
            // Stays parented while the elevator collider still reports more than one contact;
            // otherwise it detaches, keeping its world position.
            if (col.CompareTag("Elevator")) {
                var arr = new Collider2D[2];
                arr[0] = Controller.CapsuleCollider;
                if(col.GetContacts(arr) > 1) {
                    return;
                }
                Platform = null;
                Transform.SetParent(null, true);
            }
        }

        public void UpdateHitpointIndicatiors() {
            UIController.Instance.UpdateHpImage();
        }

        /// <summary>
        /// Pushes the world position into the three materials' _CharacterPosition; the implicit
        /// Vector3 to Vector4 conversion sets w to 0.
        /// </summary>
        private void UpdatePositionForMaterial() {
            Vector4 characterPos = transform.position;
            TilesMaterial.SetVector("_CharacterPosition", characterPos);
            PlatformsMaterial.SetVector("_CharacterPosition", characterPos);
            AdditionalObjectsMaterial.SetVector("_CharacterPosition", characterPos);
        }

        /// <summary>
        /// Stops a running MakeLight so the two fades never fight. It then lowers intensity by
        /// about one unit per second until it is at most 0.4; from 0.8 that takes roughly 0.4 s.
        /// </summary>
        private IEnumerator MakeDark() {
            StopCoroutine("MakeLight");
            while (Directional.intensity > 0.4f) {
                Directional.intensity -= Time.deltaTime;
                yield return new WaitForSeconds(Time.deltaTime);
            }
        }

        /// <summary>
        /// Mirror of MakeDark: stops darkening, then raises intensity at the same rate until it
        /// reaches at least 0.8.
        /// </summary>
        private IEnumerator MakeLight() {
            StopCoroutine("MakeDark");
            while (Directional.intensity < 0.8f) {                
                Directional.intensity += Time.deltaTime;
                yield return new WaitForSeconds(Time.deltaTime);
            }
        }

        /// <summary>
        /// Spawns a short-lived effect 0.4 below the character, nudged 0.01 toward the camera and
        /// under the same parent, so it rides elevators too. Below 0.75 light intensity it is
        /// tinted grey and translucent to match the darkness.
        /// </summary>
        public void AddFx(string animation, int id = 0) {
            var fxAnimObject = Instantiate(FxAnimPrefab, Transform.position + Vector3.down * 0.4f - Vector3.forward * 0.01f, Quaternion.identity, Transform.parent == null ? null : Transform.parent);
            if (Directional.intensity < 0.75f) {
                fxAnimObject.GetComponent<SpriteRenderer>().color = new Color(.8f, .8f, .8f, .8f);
            }

            // Ground effects are aligned to the slope after a frame and skip the immediate Play;
            // they still self-destroy after 4 s.
            if (animation.Equals("Ground")) {
                StartCoroutine(StartFxInTime(fxAnimObject.GetComponent<Animator>(), animation, 0, true));
                Destroy(fxAnimObject, 4);
                return;
            }

            // With leftward input, the effect shifts by a tenth of the scale sign, which is -0.1
            // when facing left.
            if (new Vector3(CnInputManager.GetAxis("Horizontal"), CnInputManager.GetAxis("Vertical")).x < 0) {
                fxAnimObject.transform.position += new Vector3(Transform.lossyScale.x * .1f, 0, 0);
            }

            // Run effects are played now and again at the end of the frame, when slope alignment
            // is applied.
            if (animation.Equals("Run")) {
                StartCoroutine(StartFxInTime(fxAnimObject.GetComponent<Animator>(), animation, 0, true));
            }

            if (id == 0) {
                fxAnimObject.GetComponent<Animator>().Play(animation);
            } else {
                fxAnimObject.GetComponent<Animator>().Play(animation + id);
            }

            Destroy(fxAnimObject, 4);
        }

        /// <summary>
        /// Waits until the end of the frame, then optionally mirrors the sprite for leftward input.
        /// It rotates the effect to the controller's slope angle and shifts it 0.2 right on
        /// negative slopes or 0.2 left otherwise. AddFx always passes id 0, so the plain name is
        /// played.
        /// </summary>
        private IEnumerator StartFxInTime(Animator animator, string anim, int id, bool rotation = false) {
            yield return new WaitForEndOfFrame();
            if (rotation) {
                var transform = animator.transform;
                if(CnInputManager.GetAxis("Horizontal") < 0) {
                    transform.GetComponent<SpriteRenderer>().flipX = true;
                }
                transform.localRotation = Quaternion.Euler(0, 0, Controller.collisionState.slopeAngle);
                if (Controller.collisionState.slopeAngle < 0) {
                    transform.localPosition += Vector3.right * 0.2f;
                } else {
                    transform.localPosition += Vector3.right * -0.2f;
                }
            }
            if (id != 0) {
                animator.Play(anim + id);
            }
            else {
                animator.Play(anim);
            }
        }
        public void MicroDelay() {
            
        }
    }
}
