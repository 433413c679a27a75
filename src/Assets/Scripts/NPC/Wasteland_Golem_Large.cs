/*
 * Drives one large golem through a state machine of four states. Awake builds the machine, whose
 * first added state, idle, becomes current without being entered; Start therefore enters it and
 * subscribes to the skeleton's completion events. Every frame Update tracks time off the ground,
 * then asks the current state to Reason and Act. Damage arrives through ApplyDamageWithDelay,
 * which records it and fires the Dmg transition. The end of any attack animation clears
 * MovementBlocked and disables the fists.
 */
using System.Collections;
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.FSM;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.NPC
{
    /// <summary>
    /// The large golem of the wasteland: idles, patrols its path, chases and punches the player it
    /// sees, flinches when hit and dies at 0 hit points. A positive localScale.x faces left.
    /// </summary>
    public class Wasteland_Golem_Large : NPC
    {
        public float Gravity = -25f;
        public float RunSpeed = 3f;
        public float GroundDamping = 20f;
        public float InAirDamping = 5f;

        public SkeletonAnimation AnimationSystem;
        public CharacterController2D Controller;
        public Vector3[] path;
        public int currentPoint;
        public DamagePart[] DamageParts;
        public GameObject ShieldGameObject;

        [HideInInspector] public Transform ThisTransform;
        /// <summary>
        /// Set by Death and cleared when an attack animation completes.
        /// </summary>
        [HideInInspector] public bool MovementBlocked;
        [HideInInspector] public bool IS_ALIVE = true;
        [HideInInspector] public int LastDmg;
        [HideInInspector] public Vector3 Velocity;
        /// <summary>
        /// Seconds since the controller last reported ground, reset to 0 while grounded; it scales
        /// the fall gravity in Move.
        /// </summary>
        [HideInInspector] public float NotGroundedTime;

        [SerializeField] private bool _canBounce = true;
        [SerializeField] private int _damage = 1;
        [SerializeField] private NPCtype _type = NPCtype.Large;
        [SerializeField] private int _hitPoints = 5;

        private FSMSystem _fsm;

        public override bool CanBounce => _canBounce;
        public override GameObject Object => gameObject;
        public override float LastDamageTime { get; set; }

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

        public override int HitPoints
        {
            get => _hitPoints;
            set => _hitPoints = value;
        }

        private SoundAdditionalEvent _soundEvent;
        /// <summary>
        /// The helper is created on the first read, and Initialize runs with this object on every
        /// read.
        /// </summary>
        public SoundAdditionalEvent SoundEvent
        {
            get
            {
                if (_soundEvent == null) _soundEvent = new SoundAdditionalEvent();
                _soundEvent.Initialize(gameObject);
                return _soundEvent;
            }
        }

        private void Awake()
        {
            ThisTransform = transform;
            if (Controller == null)
            {
                Controller = GetComponent<CharacterController2D>();
            }
            MakeFSM();
        }

        private void Start()
        {
            AnimationSystem.state.Complete += HandleCompleteEvent;
            // AddState made idle current without calling its DoBeforeEntering, so it is entered
            // here.
            _fsm.CurrentState.DoBeforeEntering();
        }

        private void Update()
        {
            if (!Controller.isGrounded)
            {
                NotGroundedTime += Time.deltaTime;
            }
            else
            {
                NotGroundedTime = 0;
            }
            // Reason runs first, so a transition it fires takes effect before Act runs on the new
            // state.
            _fsm.CurrentState.Reason();
            _fsm.CurrentState.Act();
        }

        private void MakeFSM()
        {
            // Every state accepts Dmg, the damaged state included, so a further hit re-enters it.
            // Walking can only be left by SawPlayer or Dmg, and chasing returns to Idle on
            // LostPlayer.
            var idle = new WastelandGolemLargeIdleState(this);
            idle.AddTransition(Transition.Move, StateID.FollowingPath);
            idle.AddTransition(Transition.SawPlayer, StateID.ChasingPlayer);
            idle.AddTransition(Transition.Dmg, StateID.Dmg);

            var walk = new WastelandGolemLargeWalkState(this);
            walk.AddTransition(Transition.SawPlayer, StateID.ChasingPlayer);
            walk.AddTransition(Transition.Dmg, StateID.Dmg);

            var chase = new WastelandGolemLargeChaseState(this);
            chase.AddTransition(Transition.LostPlayer, StateID.Idle);
            chase.AddTransition(Transition.Dmg, StateID.Dmg);

            var damaged = new WastelandGolemLargeDamagedState(this);
            damaged.AddTransition(Transition.SawPlayer, StateID.ChasingPlayer);
            damaged.AddTransition(Transition.Dmg, StateID.Dmg);

            _fsm = new FSMSystem();
            // Added first, so idle is the starting state.
            _fsm.AddState(idle);
            _fsm.AddState(walk);
            _fsm.AddState(chase);
            _fsm.AddState(damaged);
        }

        public override void SetTransition(Transition t)
        {
            _fsm.PerformTransition(t);
        }

        public StateID CurrentStateID
        {
            get { return _fsm.CurrentStateID; }
        }

        /// <summary>
        /// Walks at RunSpeed in the given direction (-1 to 1), with gravity, on its controller.
        /// </summary>
        public void Move(float direction)
        {
            float damping = Controller.isGrounded ? GroundDamping : InAirDamping;
            // With GroundDamping 20 at 60 frames per second the lerp factor is about 0.33, closing
            // a third of the gap to the target speed each frame; InAirDamping 5 closes it more
            // slowly.
            Velocity.x = Mathf.Lerp(Velocity.x, direction * RunSpeed, Time.deltaTime * damping);
            // While y is above -0.5 gravity is plain. Falling faster, it is scaled by the square
            // of air time plus 0.5: after 1 second in the air that is 2.25 times -25, or -56.25
            // per second.
            if (Velocity.y > -0.5f) Velocity.y += Gravity * Time.deltaTime;
            else Velocity.y += Gravity * (NotGroundedTime + 0.5f) * (NotGroundedTime + 0.5f) * Time.deltaTime;
            Controller.move(Velocity * Time.deltaTime);
            // Reading back the controller's velocity zeroes any part a wall or the ground stopped,
            // so speed does not build up against them.
            Velocity = Controller.velocity;
        }

        public override void MoveFromPlayerRunHit(Vector3 vel)
        {
        }

        public override void ApplyDamageWithDelay(int dmg, float delay)
        {
            if (!IS_ALIVE)
            {
                return;
            }
            StartCoroutine(DamageAfter(dmg, delay));
        }

        private IEnumerator DamageAfter(int dmg, float delay)
        {
            // With no delay nothing is yielded, so the coroutine runs to its end inside
            // StartCoroutine and the transition happens during the call.
            if (delay > 0)
            {
                // WaitForSeconds counts scaled game time.
                yield return new WaitForSeconds(delay);
            }
            // Checked again because the golem may have died during the wait.
            if (IS_ALIVE)
            {
                LastDmg = dmg;
                LastDamageTime = Time.time;
                SetTransition(Transition.Dmg);
            }
        }

        public void Death()
        {
            MovementBlocked = true;
            // Plays on track 0 without looping.
            AnimationSystem.AnimationState.SetAnimation(0, "death", false);
        }

        /// <summary>
        /// The end of a punch frees the golem to move and puts its fists away.
        /// </summary>
        private void HandleCompleteEvent(TrackEntry entry)
        {
            // Matches any animation whose name starts with "attack", on any track.
            if (entry.animation.name.StartsWith("attack"))
            {
                MovementBlocked = false;
                foreach (DamagePart part in DamageParts)
                {
                    part.SetInactive();
                }
            }
        }
    }
}
