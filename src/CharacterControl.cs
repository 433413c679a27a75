/*
 * Drives a 2D platformer player: each frame Update turns joystick and arrow-key input into a
 * damped velocity with gravity and hands it to CharacterController2D.move, then reads back the
 * velocity the controller actually achieved. Trigger callbacks from the controller handle pickups,
 * checkpoints, damage, stomping on NPCs, grabbing boxes and darkness zones. Shared timing fields
 * lastCommandTime and delay act as an input lockout: movement, jumps and shots are accepted only
 * once Time.time - lastCommandTime exceeds delay, and attacks, damage, landing and climbing each
 * set them. Two coroutines started in Awake run the melee combo, sharing comboState,
 * wasAttackClicked and CanHit. FixedUpdate handles ledge climbing and the falling animation, and
 * feeds the position to the tile material.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.AdditionalObjects;
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.Enums;
using Assets.Scripts.NPC;
using CnControls;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;

public class CharacterControl : MonoBehaviour {
    /// <summary>
    /// Single live instance; Awake sets it for the first copy and destroys every later one.
    /// </summary>
    public static CharacterControl Instance;

    public float gravity = -25.0f;
    public float runSpeed = 8.0f;
    public float groundDamping = 20.0f;
    public float inAirDamping = 5.0f;
    public float jumpHeight = 3.0f;
    /// <summary>
    /// Spent when HitPoints reaches zero and also by Shoot; UpdateSouls shows the count through the
    /// three soul objects.
    /// </summary>
    public int Lives = 3;
    /// <summary>
    /// Refilled to 50 whenever it drops to zero while a life remains.
    /// </summary>
    public int HitPoints = 50;

    private Transform _transform;

    public GameObject Soul1;
    public GameObject Soul2;
    public GameObject Soul3;

    private Collider2D _collider;
    private CharacterAnimation _animation;
    /// <summary>
    /// Combo step 1 to 4; ComboMovement advances it only on a ray hit against an NPC, and step 4 is
    /// the stronger finisher.
    /// </summary>
    private int comboState = 1;
    /// <summary>
    /// Together with delay forms the input lockout: most actions wait until Time.time -
    /// lastCommandTime passes delay.
    /// </summary>
    private float lastCommandTime;
    private float delay;
    /// <summary>
    /// Only gates the idle animation in Update, so idle waits 0.2 s after a hit even when delay is
    /// shorter.
    /// </summary>
    private float recieveDmgDelay;

    public bool IS_ALIVE = true;
    public CharacterController2D Controller;
    private float normalizedHorizontalSpeed;

    private Vector3 _velocity;
    private bool wasSecondJump;
    /// <summary>
    /// Ground slope angle from the controller, refreshed only while grounded; attacks register only
    /// below 0.1 and idle faces right above 5.
    /// </summary>
    private float angle;
    /// <summary>
    /// Set by RegisterAttack and consumed by ComboHandler; also makes DamageMovement stop early.
    /// </summary>
    private bool wasAttackClicked;

    /// <summary>
    /// Ledge-climb state: while IS_STICKY, FixedUpdate moves the player up to
    /// _stickyDirectionOffset.y, then along facing to its x.
    /// </summary>
    private bool IS_STICKY;
    private Vector2 _stickyDirectionOffset;
    private bool _upOffsetReached;
    /// <summary>
    /// Seconds spent airborne; set negative after a double jump to postpone the falling animation
    /// and air attacks.
    /// </summary>
    private float _notGroundedTime;

    public Vector3 StartPosition;

    /// <summary>
    /// While true, ApplyDamage does nothing and Attack is refused.
    /// </summary>
    private bool SHOOTING_BLOCK;

    public int Beans;

    /// <summary>
    /// Box being pushed or pulled; _scaleBlocked marks that runSpeed is halved and turning is
    /// locked.
    /// </summary>
    private GameObject BoxToMove;
    private bool _scaleBlocked;
    /// <summary>
    /// Time the box has stayed still; HandleBox lets go once it reaches 0.5 s.
    /// </summary>
    private float _zeroBoxVelocityTime;
    private Light Directional;
    
    /// <summary>
    /// Toggled by RegisterEvent; while set, ComboMoving or ShootingMovement add forward or backward
    /// motion.
    /// </summary>
    public bool IsMovingInCombo;
    public bool IsShooting;
    /// <summary>
    /// Raised from outside; ComboMovement consumes it and fires one hit ray at most every 0.1 s.
    /// </summary>
    public bool CanHit;

    /// <summary>
    /// Tile map material that receives the player position every physics step.
    /// </summary>
    private Material TilesMaterial;

    private void Awake() {
        // A later copy destroys itself and returns before it subscribes to any events or starts
        // any coroutines.
        if (Instance == null) {
            Instance = this;
        } else {
            Destroy(gameObject);

            return;
        }
        
        // Restores normal game speed whenever an instance takes over.
        Time.timeScale = 1;
        _transform = transform;

        // Respawn point; replaced when a checkpoint trigger is entered.
        StartPosition = transform.position;

        _collider = GetComponent<BoxCollider2D>();
        _animation = GetComponent<CharacterAnimation>();
        Controller = GetComponent<CharacterController2D>();
        Controller.slopeLimit = 50;

        lastCommandTime = Time.time;

        // The controller raises these callbacks from its move calls, so all trigger handling
        // happens inside Update and the coroutines that call move.
        Controller.onControllerCollidedEvent += onControllerCollider;
        Controller.onTriggerEnterEvent += onTriggerEnterEvent;
        Controller.onTriggerExitEvent += onTriggerExitEvent;
        Controller.onTriggerStayEvent += onTriggerStayEvent;
        // Started once and looped while the object is active; stopping them ends combos.
        StartCoroutine(ComboHandler());

        // GameObject.Find returns null when no object has this name, so the GetComponent call then
        // throws; the scene must contain both named objects.
        Directional = GameObject.Find("Directional light").GetComponent<Light>();

        TilesMaterial = GameObject.Find("Map").GetComponent<STETilemap>().Material;
        StartCoroutine(ComboMovement());
    }

    private void onControllerCollider(RaycastHit2D hit) {
    }

    private void onTriggerStayEvent(Collider2D col) {
        // Called every frame of contact. When the NPC centre is above the player's feet region
        // (higher than y - 1.5) the player takes a zero-damage hit, which still knocks back and
        // locks input; otherwise the player landed on top and it becomes a stomp.
        if (col.transform.tag.Equals("NPC")) {
            if (col.transform.position.y > transform.position.y - 1.5f) {
                ApplyDamage(0, col.transform.position);
            } else {
                // Marks the controller as touching ground so the bounce in Jump takes the
                // first-jump branch; clearing wasSecondJump restores the double jump.
                Controller.collisionState.below = true;
                _animation.SetAction(MoveType.Jump, 0, 0);
                _notGroundedTime = 0;
                col.transform.gameObject.GetComponent<NPC>().ApplyDamageWithDelay(30, 0);
                wasSecondJump = false;
                // Half-height bounce: with jumpHeight 3 and gravity -25 the launch speed is
                // sqrt(0.5*2*3*25) ≈ 8.66 instead of about 12.25. Jump still respects the input
                // lockout.
                Jump(0.5f);
            }
        }

        // Staying inside a hazard keeps knocking back with zero damage; the 50 damage is dealt
        // only on entry.
        if (col.CompareTag("DamageObject")) {
            ApplyDamage(0, col.transform.position);
        }
    }

    private void onTriggerEnterEvent(Collider2D col) {
        if (col.CompareTag("Bean")) {
            Destroy(col.gameObject);
            Beans += 1;
        }

        if (col.CompareTag("Checkpoint")) {
            Debug.Log("Entry in checkpoint");
            // Respawn moves to where the player stood on touching the checkpoint, not to the
            // checkpoint's own position.
            StartPosition = transform.position;
            CheckpointController.Instance.CheckpointReached();
            Destroy(col.gameObject);
        }

        if (col.CompareTag("DamageObject")) {
            ApplyDamage(50, col.transform.position);
        }

        if (col.CompareTag("Finish")) {
            GameObject.FindGameObjectWithTag("Canvas").GetComponent<UIController>().Win();
            // Destroys only the collider component, so the finish trigger cannot fire again while
            // its object remains.
            Destroy(col);
        }

        if (col.CompareTag("MobileBox")) {
            // Grabs the box only when it is not well below the player, so landing on top of a box
            // does not grab it.
            if (col.transform.position.y > transform.position.y - 0.5f) {
                // The guard keeps runSpeed from being halved twice: 8 becomes 4 once, and
                // ReleaseBox doubles it back to 8.
                if (!_scaleBlocked) {
                    runSpeed /= 2f;
                }
                _scaleBlocked = true;
                BoxToMove = col.gameObject;
                _zeroBoxVelocityTime = 0;
                HandleBox();
                Controller.velocity = Vector3.zero;
            }
        }

        if (col.gameObject.name.Equals("Dark")) {
            // Started by name so MakeLight can stop it with StopCoroutine by the same name.
            StartCoroutine("MakeDark");
        }

        if (col.CompareTag("NPC")) {
            // Same split as in onTriggerStayEvent, but the side hit deals the NPC's own Damage
            // value.
            if (col.transform.position.y > transform.position.y - 1.5f) {
                ApplyDamage(col.GetComponent<NPC>().Damage, col.transform.position);
            } else {
                Controller.collisionState.below = true;
                _animation.SetAction(MoveType.Jump, 0, 0);
                _notGroundedTime = 0;
                col.transform.gameObject.GetComponent<NPC>().ApplyDamageWithDelay(30, 0);
                wasSecondJump = false;
                Jump(0.5f);
            }
        }

        if (col.CompareTag("Interactable Objects")) {
            col.transform.GetComponent<InteractableObj>().Active();
        }

        if (col.CompareTag("Soul")) {
            CheckpointController.Instance.RegisterCollectedSoul(col.gameObject);
            
            UIController.Instance.AddSouls(1);
            Destroy(col.gameObject);
        }

        Debug.Log("onTriggerEnterEvent: " + col.gameObject.name);
    }

    private void onTriggerExitEvent(Collider2D col) {
        Debug.Log("onTriggerExitEvent: " + col.gameObject.name);
        if (col.CompareTag("Interactable Objects")) {
            col.transform.GetComponent<InteractableObj>().Inactive();
        }

        if (col.name.Equals("Dark")) {
            StartCoroutine("MakeLight");
        }
    }

    private void RegisterAttack() {
        // Ignored while an attack is already pending or on a slope, so only flat ground accepts
        // ground attacks.
        if (!wasAttackClicked) {
            if (angle < 0.1 && angle > -0.1) {
                lastCommandTime = Time.time;
                wasAttackClicked = true;
            }
        }
    }

    public void ApplyDamage(int dmg, Vector2 from) {
        // Invulnerable while shooting or during a combo finisher; none of the state below changes.
        if (SHOOTING_BLOCK) {
            return;
        }

        // Drops a pending attack, which also lets DamageMovement run its full knockback.
        wasAttackClicked = false;

        // Any hit lets go of a held box and restores runSpeed, even after death.
        ReleaseBox();
        if (!IS_ALIVE) {
            return;
        }

        HitPoints -= dmg;
        // Turns the player to face the damage source: a source to the right makes scale.x
        // positive, one to the left makes it negative.
        if (from.x > transform.position.x) {
            if (transform.localScale.x < 0) {
                transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y,
                    transform.localScale.z);
            }
        }

        if (from.x < transform.position.x) {
            if (transform.localScale.x > 0) {
                transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y,
                    transform.localScale.z);
            }
        }

        // Example: 50 HP taking 50 from a hazard reaches 0, Lives goes 3 to 2 and HP is refilled
        // to 50. On the last life IS_ALIVE is cleared and knockback stops.
        if (HitPoints <= 0) {
            Lives--;
            Controller.velocity = Vector3.zero;
            if (Lives > 0) {
                _animation.SetAction(MoveType.Idle, 0, 0);
                HitPoints = 50;
            } else {
                StopCoroutine("DamageMovement");
                IS_ALIVE = false;
            }
        }


        // Short lockout: delay blocks movement for 0.1 s and recieveDmgDelay blocks idle for 0.2
        // s, both measured from this moment.
        delay = 0.1f; // blocking controls for player, because of recieving damage logic of animation
        recieveDmgDelay = 0.2f;
        lastCommandTime = Time.time;

        if (Lives > 0) {
        // Started and stopped by name so a new hit restarts the 0.3 s knockback instead of
        // stacking a second one.
        StopCoroutine("DamageMovement");
        StartCoroutine("DamageMovement", 0.3f);
        CameraFollowSquare.Instance.BlockFollowingOnTime();
        _animation.SetAction(MoveType.DamageRecieve, 0, 0);
        }

        // Refreshes souls and the HP image; with Lives at 0 this plays death and ends the game.
        StartCoroutine(UpdateSouls());
    }

    /// <summary>
    /// Knockback lasting until `time` seconds after lastCommandTime, or until an attack is
    /// registered.
    /// </summary>
    private IEnumerator DamageMovement(float time) {
        while (Time.time - lastCommandTime < time) {
            if (wasAttackClicked) {
                yield break;
            }
            float smoothedMovementFactor = Controller.isGrounded ? groundDamping : inAirDamping; // how fast do we change direction?
            // Pushes backwards relative to facing, which ApplyDamage has turned toward the source.
            // Since x is reset each step, the lerp only softens it: with unit scale, no input, 60
            // fps and ground damping 20, t ≈ 0.32 and the speed is -5 + 0.32*5 = -3.4.
            _velocity.x = -5 * transform.localScale.x;
            _velocity.x = Mathf.Lerp(_velocity.x, normalizedHorizontalSpeed * runSpeed, Time.deltaTime * smoothedMovementFactor);
            
            _velocity.y += gravity * Time.deltaTime;

            Controller.move(_velocity * Time.deltaTime);

            // Waits about one frame, so the loop behaves like a per-frame update.
            yield return new WaitForSeconds(Time.deltaTime);
        }
    }

    private IEnumerator ComboHandler() {
        // Skips the first frame before polling.
        yield return 0;
        while (gameObject.activeSelf) {
            float del;

            // A registered attack turns the player toward the held direction, plays attack
            // animation step comboState and locks input.
            if (wasAttackClicked) {
                Vector3 dir = new Vector3(CnInputManager.GetAxis("Horizontal"), CnInputManager.GetAxis("Vertical"));

                if (dir.x > 0 || Input.GetKey(KeyCode.RightArrow)) {
                    if (transform.localScale.x < 0f) {
                        transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y,
                            transform.localScale.z);
                    }
                }

                if (dir.x < 0 || Input.GetKey(KeyCode.LeftArrow)) {
                    if (transform.localScale.x > 0f) {
                        transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y,
                            transform.localScale.z);
                    }
                }

                delay = 0.4f;
                del = 0.6f;
                _animation.SetAction(MoveType.Attack, angle, comboState);
                lastCommandTime = Time.time;
                // The finisher locks input and makes the player invulnerable for 1.2 s instead of
                // the usual 0.4 s.
                if (comboState == 4) {
                    delay = 1.2f;
                    StartCoroutine(ApplyShootingBlockOnTime(1.2f));
                    del = 1.2f;
                }

                wasAttackClicked = false;
            } else {
                // No attack arrived during the last wait, so the combo restarts at step 1.
                comboState = 1;
                del = 0.1f;
            }

            // An attack registered during this wait continues the combo on the next pass; waits
            // are 0.6 s after a normal attack, 1.2 s after a finisher and 0.1 s when idle.
            yield return new WaitForSeconds(del);
            if (del > 0.9f) { // so player have enough time to see animation
                wasAttackClicked = false;
            }
        }
    }

    private IEnumerator ComboMovement() {
        // Bit mask of the Default layer for the hit ray.
        LayerMask mask = 1 << LayerMask.NameToLayer("Default");
        float hitTime = 0;

        while (gameObject.activeSelf) {
            if (CanHit && Time.time - hitTime > 0.1f) {
                CanHit = false;
                Debug.Log("hit");
                hitTime = Time.time;
                // TransformDirection applies only rotation, so multiplying by the sign of scale.x
                // makes the ray point the way the player faces.
                var direction = transform.TransformDirection(Vector2.right * transform.localScale.x);
                RaycastHit2D hit = Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y),
                    direction, 2.8f, mask);
                if (hit) {
                    if (hit.transform.CompareTag("NPC")) {
                        // A hit on an NPC deals 30, or 60 on step 4, and advances 1 to 2 to 3 to 4
                        // before the finisher resets to 1. Any miss resets the combo; a missed
                        // finisher still keeps the 1.2 s lock.
                        hit.transform.gameObject.GetComponent<NPC>().ApplyDamageWithDelay(comboState == 4 ? 60 : 30, 0);
                        if (comboState == 4) {
                            delay = 1.2f;
                            comboState = 1;
                        } else {
                            delay = 0.6f;
                            comboState++;
                        }
                    } else {
                        delay = comboState == 4 ? 1.2f : 0.4f;
                        comboState = 1;
                    }
                } else {
                    delay = comboState == 4 ? 1.2f : 0.4f;
                    comboState = 1;
                }
            }

            yield return new WaitForSeconds(Time.deltaTime);
        }
    }

    public void Shoot() {
        // Needs at least two lives, because the shot costs one and must not kill the player.
        if (Lives > 1) {
            if (Time.time - lastCommandTime > delay) {
                // Only on the ground and not while holding a box.
                if (Controller.isGrounded && !_scaleBlocked) {
                    StartCoroutine(ApplyShootingBlockOnTime(2.5f));
                    Lives--;
                    _animation.SetAction(MoveType.Shoot, 0, 0);
                    delay = 2.5f;
                    lastCommandTime = Time.time;
                    // A 40 by 25 box centred on the player on all layers; every NPC inside gets
                    // lethal damage after 1.5 s.
                    var nears = Physics2D.OverlapBoxAll(transform.position, new Vector2(40, 25), 0);

                    for (int i = 0; i < nears.Length; i++) {
                        if (nears[i].tag.Equals("NPC")) {
                            nears[i].GetComponent<NPC>().ApplyDamageWithDelay(int.MaxValue, 1.5f);
                        }
                    }

                    StartCoroutine(UpdateSouls());
                }
            }
        }
    }

    public void Attack() {
        // Refused while holding a box or during a shooting block.
        if (!_scaleBlocked && !SHOOTING_BLOCK) {
            if (Controller.isGrounded) {
                RegisterAttack();
            } else {
                // Air attack needs 0.2 s of air time; after a double jump sets the timer to -0.5,
                // that becomes 0.7 s.
                if (_notGroundedTime < 0.2f) {
                    return;
                }

                // Resetting the timer means the next air attack needs another 0.2 s airborne.
                _notGroundedTime = 0;
                _animation.SetAction(MoveType.Jump_Hit, 0, 0);
                LayerMask mask = 1 << LayerMask.NameToLayer("Default");

                // Circle of radius 3 on the Default layer; each NPC inside takes 15 damage after
                // 0.25 s.
                Collider2D[] collider2Ds = Physics2D.OverlapCircleAll(transform.position, 3, mask);

                foreach (var coll in collider2Ds) {
                    if (coll.gameObject.tag.Equals("NPC")) {
                        coll.transform.GetComponent<NPC>().ApplyDamageWithDelay(15, 0.25f);
                    }
                }
            }
        }
    }

    public void Jump(float heightFactor = 1) {
        // Letting go of a box happens even when the lockout then blocks the jump.
        ReleaseBox();
        {
            // Jumps are dropped while the lockout runs.
            if (Time.time - lastCommandTime > delay) {
                // Turns the player to face the camera's horizontal position before jumping.
                if (Camera.main.transform.position.x > transform.position.x) {
                    if (transform.localScale.x < 0) {
                        transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y,
                            transform.localScale.z);
                    }
                }

                if (Camera.main.transform.position.x < transform.position.x) {
                    if (transform.localScale.x > 0) {
                        transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y,
                            transform.localScale.z);
                    }
                }

                // Clears the remaining lockout so movement input works right after jumping.
                delay = 0;
                if (Controller.isGrounded) { //first jump
                    // Lifts the player 0.3 units before setting the launch speed.
                    transform.position = new Vector3(transform.position.x, transform.position.y + 0.3f,
                        transform.position.z);
                    // Launch speed from v = sqrt(2*h*g): with factor 1, height 3 and gravity 25, v
                    // = sqrt(150) ≈ 12.25.
                    _velocity.y = Mathf.Sqrt(heightFactor * 2f * jumpHeight * -gravity);
                    _animation.SetAction(MoveType.Jump, 0, 0);
                    wasSecondJump = false;
                } else if (!Controller.isGrounded && !wasSecondJump) {
                    _notGroundedTime = -0.5f;
                    wasSecondJump = true;
                    _velocity.y = Mathf.Sqrt(heightFactor * 2f * jumpHeight * -gravity);
                    _animation.SetAction(MoveType.Jump_Second, 0, 0);
                }

                float smoothedMovementFactor = Controller.isGrounded ? groundDamping : inAirDamping; // how fast do we change direction?
                _velocity.x = Mathf.Lerp(_velocity.x, normalizedHorizontalSpeed * runSpeed, Time.deltaTime * smoothedMovementFactor);
                // Applies one move now instead of waiting for the next Update.
                Controller.move(_velocity * Time.deltaTime);
            }
        }
    }

    private void Update() {
        Vector3 dir = new Vector3(CnInputManager.GetAxis("Horizontal"), CnInputManager.GetAxis("Vertical"));

        Vector3 mobileDirection = Vector3.zero;

        if (dir.sqrMagnitude > 0.001f) {
            mobileDirection = Camera.main.transform.TransformDirection(dir);
            mobileDirection.y = 0;
            mobileDirection.Normalize();
        }

        if (Input.GetKeyDown(KeyCode.UpArrow)) {
            Jump();
        }

        // Movement is accepted only after the lockout; it clears delay, and turning is skipped
        // while holding a box.
        if ((dir.x > 0 || Input.GetKey(KeyCode.RightArrow)) && Time.time - lastCommandTime >= delay) {
            delay = 0;
            normalizedHorizontalSpeed = 1;
            if (transform.localScale.x < 0f && !_scaleBlocked) {
                transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y,
                    transform.localScale.z);
            }

            if (Controller.isGrounded) {
                // The timer is reset later in this Update, so a value over 0.5 here means this is
                // the first grounded frame after a fall longer than 0.5 s.
                if (_notGroundedTime > 0.5f) {
                    lastCommandTime = Time.time;
                    _animation.SetAction(MoveType.Land, 0, 0);
                    // Restarted by name so only one squash runs at a time.
                    StopCoroutine("JellyPhysics");
                    StartCoroutine("JellyPhysics");
                } else if (BoxToMove == null) {
                    _animation.SetAction(MoveType.Walk, angle, 0);
                }
            }
        } else if ((dir.x < 0 || Input.GetKey(KeyCode.LeftArrow)) && Time.time - lastCommandTime >= delay) {
            delay = 0;
            normalizedHorizontalSpeed = -1;
            if (transform.localScale.x > 0f && !_scaleBlocked) {
                transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y,
                    transform.localScale.z);
            }

            if (Controller.isGrounded) {
                if (_notGroundedTime > 0.5f) {
                    lastCommandTime = Time.time;
                    _animation.SetAction(MoveType.Land, 0, 0);
                    StopCoroutine("JellyPhysics");
                    StartCoroutine("JellyPhysics");
                } else if (BoxToMove == null) {
                    _animation.SetAction(MoveType.Walk, angle, 0);
                }
            }
        } else {
            normalizedHorizontalSpeed = 0;
            // Idle plays only when grounded and both the general and damage lockouts have passed.
            if (Controller.isGrounded && Time.time - lastCommandTime > delay && Controller.isGrounded &&
                Time.time - lastCommandTime > recieveDmgDelay) {
                // On slopes steeper than 5 degrees the idle player is turned to face right.
                if (angle > 5 || angle < -5) {
                    if (transform.localScale.x < 0f && !_scaleBlocked) {
                        transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y,
                            transform.localScale.z);
                    }
                }

                if (BoxToMove == null) {
                    _animation.SetAction(MoveType.Idle, angle, 0);
                }
            }
        }

        if (Controller.isGrounded) {
            // A landing after more than 0.3 s in the air squashes; JellyPhysics reads the air time
            // before the reset below, because it runs up to its first yield inside StartCoroutine.
            if (_notGroundedTime > 0.3f) {
                StopCoroutine("JellyPhysics");
                StartCoroutine("JellyPhysics");
            }

            _notGroundedTime = 0;
            angle = Controller.collisionState.slopeAngle;

            // Grounded frames start without vertical speed, so gravity does not build up while
            // standing.
            _velocity.y = 0;
        } else {
            _notGroundedTime += Time.deltaTime;
        }

        float smoothedMovementFactor = Controller.isGrounded ? groundDamping : inAirDamping; // how fast do we change direction?
        // Moves horizontal speed toward the input speed: at 60 fps a ground factor of 20 gives t ≈
        // 0.33 per frame, while air damping 5 gives about 0.08, so turning in the air is slower.
        _velocity.x = Mathf.Lerp(_velocity.x, normalizedHorizontalSpeed * runSpeed, Time.deltaTime * smoothedMovementFactor);
        
        // Rising or slow falling uses plain gravity. Once falling faster than 0.5, gravity is
        // scaled by (air time + 0.5)^2: ×1 at 0.5 s and ×4 at 1.5 s, for -100 per second squared.
        if (_velocity.y > -0.5f) {
            _velocity.y += gravity * Time.deltaTime;
        }
        else {
            _velocity.y += gravity * (_notGroundedTime + 0.5f) * (_notGroundedTime + 0.5f) * Time.deltaTime;
        }

        // Runs before the move and uses the controller's velocity from the previous move.
        HandleBox();

        Controller.move(_velocity * Time.deltaTime);

        // Carries over the velocity left after collisions, so blocked motion does not build up.
        _velocity = Controller.velocity;
    }

    private void FixedUpdate() {
        // Runs every physics step, including while climbing.
        UpdatePositionForMaterial();
        // Shows falling after 0.25 s in the air once the lockout has passed.
        if (_notGroundedTime > 0.25f && Time.time > lastCommandTime + delay) {
            _animation.SetAction(MoveType.Falling, 0, 0);
        }

        if (IS_STICKY) {
            if (!_upOffsetReached) {
                // Both lines together raise the player at 7 units per second until the ledge
                // height is reached.
                transform.position += Vector3.up * 2 * Time.deltaTime;
                transform.position += Vector3.up * 5 * Time.deltaTime;
                if (transform.position.y >= _stickyDirectionOffset.y) {
                    _upOffsetReached = true;
                }
            } else {
                // Then moves along facing at 7 units per second until it passes the target x on
                // that side.
                transform.position += Vector3.right * transform.localScale.x * 7 * Time.deltaTime;

                if (transform.localScale.x > 0 && transform.position.x >= _stickyDirectionOffset.x) {
                    IS_STICKY = false;
                }

                if (transform.localScale.x < 0 && transform.position.x <= _stickyDirectionOffset.x) {
                    IS_STICKY = false;
                }
            }

            // Climbing replaces normal motion: velocity is zeroed and ledge detection is skipped.
            _velocity = Vector3.zero;

            return;
        }

        if (!Controller.isGrounded) {
            LayerMask mask = 1 << LayerMask.NameToLayer("Map");
            var direction = transform.TransformDirection(Vector2.right * transform.localScale.x);
            // Lower ray at 35% of the collider height above centre, 0.75 units ahead; upper ray
            // from the collider's top corner, 1 unit ahead, both on the Map layer.
            var hits = Physics2D.RaycastAll(
                    new Vector2(transform.position.x, transform.position.y + _collider.bounds.size.y * 0.35f),
                    direction, 0.75f, mask)
                .ToList();
            var hits2 = Physics2D
                .RaycastAll(new Vector2(_collider.bounds.max.x, _collider.bounds.max.y), direction, 1f, mask).ToList();

            // Counts as a ledge when the lower ray meets something not tagged Player while the
            // upper ray meets nothing else; All returns true for an empty list, so an upper ray
            // with no hits counts as clear.
            if (hits.Count > 0) {
                if (!hits.All(hit => hit.transform.gameObject.tag.Equals("Player")) &&
                    hits2.All(hit => hit.transform.gameObject.tag.Equals("Player"))) {
                    IS_STICKY = true;
                    // Target is four collider widths ahead along facing and 0.85 of its height up;
                    // input is locked 0.61 s.
                    _stickyDirectionOffset = new Vector2(
                        transform.position.x + _collider.bounds.size.x * 4 * transform.localScale.x,
                        transform.position.y + _collider.bounds.size.y * 0.85f);
                    delay = 0.61f;
                    lastCommandTime = Time.time;
                    _upOffsetReached = false;
                    _notGroundedTime = 0;
                    _animation.SetAction(MoveType.Climbing, 0, 0);
                }
            }
        }
    }

    private void ReleaseBox() {
        // The flag ensures runSpeed is doubled only once, undoing the single halving made on
        // grabbing.
        if (_scaleBlocked) {
            _scaleBlocked = false;
            BoxToMove = null;
            runSpeed *= 2;
        }
    }

    private void HandleBox() {
        if (BoxToMove == null) {
            return;
        }

        // Any vertical motion beyond ±0.01 (falling or jumping) lets go and plays falling.
        if (Controller.velocity.y > 0.01f || Controller.velocity.y < -0.01f) {
            ReleaseBox();
            _animation.SetAction(MoveType.Falling, 0, 0);
            return;
        }

        // Standing still pauses the push or pull animation; after 0.5 s still, the box is
        // released.
        if (Controller.velocity.x < 0.01 && Controller.velocity.x > -0.01f) {
            _animation.PauseAnimations();
            _zeroBoxVelocityTime += Time.deltaTime;
            if (_zeroBoxVelocityTime >= 0.5f) {
                ReleaseBox();
            }

            return;
        } else {
            _zeroBoxVelocityTime = 0;
        }

        var boxTransform = BoxToMove.transform;
        // Box to the right: moving right pushes, moving left pulls. Facing is locked while
        // holding, so flipping the ray direction points it behind the player.
        if (boxTransform.position.x > transform.position.x) {
            if (Controller.velocity.x > 0) {
                LayerMask mask = 1 << LayerMask.NameToLayer("Map");
                var direction = transform.TransformDirection(Vector2.right * transform.localScale.x);
                // Map-layer ray from near the feet, 2.3 units ahead. If it hits nothing, the box
                // is kept 1.75 right of the player; otherwise the player is stopped and held 1.75
                // left of the box.
                RaycastHit2D hit = Physics2D.Raycast(
                    new Vector2(transform.position.x,
                        transform.position.y - Controller.CapsuleCollider.size.y / 2.1f), direction, 2.3f, mask);

                _animation.SetAction(MoveType.Push, 0, 0);
                if (hit.collider == null) {
                    boxTransform.position =
                        new Vector3(transform.position.x + 1.75f, boxTransform.position.y,
                            boxTransform.position.z);
                } else {
                    Controller.velocity = Vector3.zero;
                    _velocity = Vector3.zero;
                    transform.position =
                        new Vector3(boxTransform.position.x - 1.75f, transform.position.y,
                            transform.position.z);
                }
            }

            if (Controller.velocity.x < 0) {
                LayerMask mask = 1 << LayerMask.NameToLayer("Map");
                var direction = transform.TransformDirection(Vector2.right * transform.localScale.x * (-1));
                // Pulling checks 0.3 units behind the player; the box still follows at 1.75 to the
                // right.
                RaycastHit2D hit = Physics2D.Raycast(
                    new Vector2(transform.position.x,
                        transform.position.y - Controller.CapsuleCollider.size.y / 2.1f),
                    direction,
                    0.3f, mask);
                {
                    _animation.SetAction(MoveType.Pull, 0, 0);
                    if (hit.collider == null) {
                        boxTransform.position =
                            new Vector3(transform.position.x + 1.75f, boxTransform.position.y,
                                boxTransform.position.z);
                    } else {
                        Controller.velocity = Vector3.zero;
                        _velocity = Vector3.zero;
                        transform.position =
                            new Vector3(boxTransform.position.x - 1.75f, transform.position.y,
                                transform.position.z);
                    }
                }
            }
        } else {
            // Box to the left: the mirror case with a 1.5 offset and Default-layer rays.
            if (Controller.velocity.x > 0) {
                LayerMask mask = 1 << LayerMask.NameToLayer("Default");
                var direction = transform.TransformDirection(Vector2.right * transform.localScale.x * (-1));
                RaycastHit2D hit = Physics2D.Raycast(
                    new Vector2(transform.position.x,
                        transform.position.y - Controller.CapsuleCollider.size.y / 2.1f), direction, 0.3f, mask);

                _animation.SetAction(MoveType.Pull, 0, 0);
                if (hit.collider == null) {
                    boxTransform.position =
                        new Vector3(transform.position.x - 1.5f, boxTransform.position.y,
                            boxTransform.position.z);
                } else {
                    Controller.velocity = Vector3.zero;
                    _velocity = Vector3.zero;
                    transform.position =
                            new Vector3(boxTransform.position.x + 1.5f, transform.position.y,
                                transform.position.z);
                }
            }

            if (Controller.velocity.x < 0) {
                LayerMask mask = 1 << LayerMask.NameToLayer("Default");
                var direction = transform.TransformDirection(Vector2.right * transform.localScale.x);
                RaycastHit2D hit = Physics2D.Raycast(
                    new Vector2(transform.position.x,
                        transform.position.y - Controller.CapsuleCollider.size.y / 2.1f), direction, 2.3f, mask);

                _animation.SetAction(MoveType.Push, 0, 0);
                if (hit.collider == null) {
                    boxTransform.position =
                        new Vector3(transform.position.x - 1.5f, boxTransform.position.y,
                            boxTransform.position.z);
                } else {
                    Controller.velocity = Vector3.zero;
                    _velocity = Vector3.zero;
                    transform.position =
                            new Vector3(boxTransform.position.x + 1.5f, transform.position.y,
                                transform.position.z);
                }
            }
        }
    }

    private IEnumerator UpdateSouls() {
        // Shows lives through the three soul objects; values above 3 leave them unchanged.
        UIController.Instance.UpdateHpImage();
        switch (Lives) {
            case 0:
                // Death locks input for 4 s and hides every soul, then waits 2 s before the loss
                // screen.
                delay = 4f;
                _animation.SetAction(MoveType.Death, 0, 0);
                Soul1.SetActive(false);
                Soul3.SetActive(false);
                Soul2.SetActive(false);
                yield return new WaitForSeconds(2);
                GameObject.FindGameObjectWithTag("Canvas").GetComponent<UIController>().Lost();
                break;
            case 1:
                Soul1.SetActive(false);
                Soul3.SetActive(false);
                Soul2.SetActive(true);
                break;
            case 2:
                Soul3.SetActive(false);
                Soul1.SetActive(true);
                Soul2.SetActive(true);
                break;
            case 3:
                Soul3.SetActive(true);
                Soul1.SetActive(true);
                Soul2.SetActive(true);
                break;
        }
    }

    private IEnumerator ApplyShootingBlockOnTime(float time) {
        // Sets the flag for `time` seconds; each call clears it when its own wait ends.
        SHOOTING_BLOCK = true;
        yield return new WaitForSeconds(time);
        SHOOTING_BLOCK = false;
    }

    private IEnumerator MakeDark() {
        // Each fade stops the opposite one by name, so entering and leaving quickly never leaves
        // both running.
        StopCoroutine("MakeLight");
        while (Directional.intensity > 0.4f) {
            // Fades at one intensity unit per second: going from 0.8 down to 0.4 takes about 0.4
            // s.
            Directional.intensity -= Time.deltaTime;
            yield return new WaitForSeconds(Time.deltaTime);
        }
    }

    private IEnumerator MakeLight() {
        StopCoroutine("MakeDark");
        while (Directional.intensity < 0.8f) {
            Directional.intensity += Time.deltaTime;
            yield return new WaitForSeconds(Time.deltaTime);
        }
    }
    
    IEnumerator JellyPhysics() {
        Debug.Log("started jelly");
        Debug.Log(_notGroundedTime);
        // Depth is 0.05 per second of air time, capped at 2 s: a 1 s fall squashes y to 0.95 and
        // back, and no fall squashes deeper than 0.9.
        float squashDepth = 0.05f * Mathf.Clamp(_notGroundedTime, 0, 2);
        while (_transform.localScale.y > 1 - squashDepth) {
            _transform.localScale = new Vector3(_transform.localScale.x, _transform.localScale.y - Time.deltaTime, 1);
            yield return new WaitForSeconds(Time.deltaTime);
        }

        while (_transform.localScale.y < 1) {
            _transform.localScale = new Vector3(_transform.localScale.x, _transform.localScale.y + Time.deltaTime, 1);
            yield return new WaitForSeconds(Time.deltaTime);
        }

        // Snaps to exactly 1 to remove overshoot from the last step; z is forced to 1 throughout.
        _transform.localScale = new Vector3(_transform.localScale.x, 1, 1);
    }

    private void UpdatePositionForMaterial() {
        // The Vector3-to-Vector4 conversion leaves w at 0.
        Vector4 characterPos = transform.position;

        TilesMaterial.SetVector("_CharacterPosition", characterPos);
    }

    public void RegisterEvent(CharacterEvent e) {
        // Each event flips its flag, so a pair of events starts and then stops the matching
        // movement coroutine, which loops while the flag holds.
        switch (e) {
            case CharacterEvent.Hitting:
                IsMovingInCombo = !IsMovingInCombo;

                if (IsMovingInCombo) {
                    StartCoroutine("ComboMoving");
                }

                break;
            case CharacterEvent.Shooting:
                IsShooting = !IsShooting;

                if (IsShooting) {
                    StartCoroutine("ShootingMovement");
                }
                
                break;
        }
    }

    IEnumerator ComboMoving() {
        while (IsMovingInCombo) {
            // Drives the player along facing at runSpeed for as long as the combo flag stays set,
            // on top of Update's own move.
            float smoothedMovementFactor = Controller.isGrounded ? groundDamping : inAirDamping; // how fast do we change direction?
            if (transform.localScale.x > 0) {
                normalizedHorizontalSpeed = 1;
            } else {
                normalizedHorizontalSpeed = -1;
            }

            _velocity.x = Mathf.Lerp(_velocity.x, normalizedHorizontalSpeed * runSpeed, Time.deltaTime * smoothedMovementFactor);

            Controller.move(_velocity * Time.deltaTime);

            yield return new WaitForSeconds(Time.deltaTime);
        }
    }
    
    IEnumerator ShootingMovement() {
        while (IsShooting) {
            float smoothedMovementFactor = Controller.isGrounded ? groundDamping : inAirDamping; // how fast do we change direction?
            if (transform.localScale.x > 0) {
                normalizedHorizontalSpeed = 1;
            } else {
                normalizedHorizontalSpeed = -1;
            }

            _velocity.x = Mathf.Lerp(_velocity.x, normalizedHorizontalSpeed * runSpeed, Time.deltaTime * smoothedMovementFactor);

            // The sign is flipped after the lerp toward forward speed, so this step moves against
            // facing.
            _velocity.x *= -1; // backed movement
            
            Controller.move(_velocity * Time.deltaTime);

            yield return new WaitForSeconds(Time.deltaTime);
        }
    }
}
