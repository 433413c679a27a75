/*
 * Runs an enemy through a two-state machine built in Awake, where idle switches to chase on
 * SawPlayer and chase switches back to idle on LostPlayer. Each frame, unless hit points are gone,
 * Update tracks time off the ground and then calls the current state's Reason and Act. Damage goes
 * through a coroutine. A completed "attack" animation, caught through the handler Start
 * subscribes, clears MovementBlocked and stamps LastAgroTime.
 */
using System.Collections;
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.FSM;
using CreativeSpore.SuperTilemapEditor;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.NPC
{
    /// <summary>
    /// The bear of the winter chapter: waits until the player comes near, then chases and swipes,
    /// and gives up when the player gets away. A positive localScale.x faces left.
    /// </summary>
    public class WinterBear : NPC
    {
        public float Gravity = -25f;
        public float RunSpeed = 4f;
        public float GroundDamping = 20f;
        public float InAirDamping = 5f;
        public float AttackDistance = 2f;
        public float DelayBetweenAgro = 1.5f;

        public SkeletonAnimation AnimationSystem;
        public CharacterController2D Controller;

        [HideInInspector] public Transform Transform;
        [HideInInspector] public STETilemap Map;
        [HideInInspector] public bool MovementBlocked;
        /// <summary>
        /// Starting at float.MinValue makes Time.time minus it huge, so no wait is pending before
        /// the first swipe.
        /// </summary>
        [HideInInspector] public float LastAgroTime = float.MinValue;
        [HideInInspector] public Vector3 Velocity;
        /// <summary>
        /// Seconds since the controller was last grounded. Update resets it to 0 on ground, and
        /// Move uses it to strengthen gravity during falls.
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
        public SoundAdditionalEvent SoundEvent
        {
            get
            {
                if (_soundEvent == null) _soundEvent = new SoundAdditionalEvent();
                // Initialize runs on every access, not only when the event is first created.
                _soundEvent.Initialize(gameObject);
                return _soundEvent;
            }
        }

        private void Awake()
        {
            Transform = transform;
            if (Controller == null)
            {
                Controller = GetComponent<CharacterController2D>();
            }
            // Needs a scene object tagged "Map" that carries an STETilemap.
            Map = GameObject.FindGameObjectWithTag("Map").GetComponent<STETilemap>();
            var idle = new WinterBearIdleState(this);
            idle.AddTransition(Transition.SawPlayer, StateID.ChasingPlayer);
            var chase = new WinterBearChasePlayerState(this);
            chase.AddTransition(Transition.LostPlayer, StateID.Idle);
            _fsm = new FSMSystem();
            _fsm.AddState(idle);
            _fsm.AddState(chase);
        }

        private void Start()
        {
            AnimationSystem.state.Complete += HandleCompleteEvent;
            // Enters whichever state the machine holds as current. This must wait for Awake, which
            // builds the states.
            _fsm.CurrentState.DoBeforeEntering();
        }

        private void Update()
        {
            // At zero hit points the bear stops reasoning and moving; DamageAfter has already
            // started the death animation.
            if (HitPoints <= 0)
            {
                return;
            }
            // Reason runs before Act, so a transition made this frame is acted on in the same
            // frame.
            NotGroundedTime = Controller.isGrounded ? 0 : NotGroundedTime + Time.deltaTime;
            _fsm.CurrentState.Reason();
            _fsm.CurrentState.Act();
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
            // Eases toward the target speed. With direction 1, RunSpeed 4, GroundDamping 20 and
            // deltaTime 0.02, the factor is 0.4, so velocity goes from 0 to 1.6 on the first
            // frame.
            Velocity.x = Mathf.Lerp(Velocity.x, direction * RunSpeed, Time.deltaTime * damping);
            // Once falling faster than 0.5, gravity is scaled by (NotGroundedTime + 0.5) squared.
            // That factor is 1 after 0.5 s off the ground and 2.25 after 1 s, so long falls
            // accelerate.
            if (Velocity.y > -0.5f) Velocity.y += Gravity * Time.deltaTime;
            else Velocity.y += Gravity * (NotGroundedTime + 0.5f) * (NotGroundedTime + 0.5f) * Time.deltaTime;
            Controller.move(Velocity * Time.deltaTime);
            // Takes the controller's resulting velocity, so the next frame starts from what the
            // move achieved after collisions.
            Velocity = Controller.velocity;
        }

        public override void MoveFromPlayerRunHit(Vector3 vel)
        {
        }

        public override void ApplyDamageWithDelay(int dmg, float delay)
        {
            if (HitPoints > 0)
            {
                StartCoroutine(DamageAfter(dmg, delay));
            }
        }

        private IEnumerator DamageAfter(int dmg, float delay)
        {
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }
            // Checked again after the wait, because another hit may have killed the bear in the
            // meantime.
            if (HitPoints <= 0)
            {
                yield break;
            }
            HitPoints -= dmg;
            LastDamageTime = Time.time;
            if (HitPoints > 0)
            {
                SoundEvent.Invoke("Damage");
                yield break;
            }
            SoundEvent.Invoke("Death");
            AnimationSystem.AnimationState.SetAnimation(0, "death", false);
            // Disables every collider on the bear and its children.
            foreach (Collider2D part in GetComponentsInChildren<Collider2D>())
            {
                part.enabled = false;
            }
        }

        /// <summary>
        /// A finished swipe frees the bear and starts the wait before the next one.
        /// </summary>
        private void HandleCompleteEvent(TrackEntry entry)
        {
            // Only completions of the "attack" animation end a swipe; other animations are
            // ignored.
            if (entry.animation.name == "attack")
            {
                MovementBlocked = false;
                LastAgroTime = Time.time;
            }
        }
    }
}
