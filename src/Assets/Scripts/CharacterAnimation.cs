/*
 * Drives a character's visuals from movement commands. For each move type, SetAction either starts
 * a looping Spine track on SkeletonAnim or plays a clip on the sprite Animator. Before a Spine
 * track it hides the sprite renderer and resets the four ground constraints' cast distances.
 * CurrentAnimation remembers the last Spine state, so repeated calls with the same move do not
 * restart its track. AddFxToQueue builds each effect from FxAnimPrefab and starts FxPlayer, which
 * waits a delay set per effect before playing that effect's clip. fxObj holds only the newest
 * effect, which some moves destroy early, and Spine events from the skeleton are forwarded to the
 * sibling CharacterControl as character events.
 */
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts
{
    public class CharacterAnimation : MonoBehaviour
    {
        public Animator Animator;
        public GameObject FxAnimPrefab;
        /// <summary>
        /// Last Spine state started by SetAction. Each Spine branch compares against it, so a move
        /// starts its looping track only once. Moves that run only through the Animator (attack ids
        /// 2 to 5, Climbing, Death, Jump_Hit) leave it unchanged.
        /// </summary>
        public Enums.Animations CurrentAnimation;
        /// <summary>
        /// Written only by the Idle move, with the angle that call received.
        /// </summary>
        public float CurrentAngle;
        
        public SkeletonAnimation SkeletonAnim;
        /// <summary>
        /// Shows the Animator's sprite clips. SetAction turns it on first, and most moves then turn
        /// it off while the Spine skeleton is shown.
        /// </summary>
        private SpriteRenderer _spriteRenderer;

        /// <summary>
        /// Ground constraints on the skeleton's legs and feet. Every Spine branch writes all four
        /// castDistance values without a null check, so all four must be assigned. Three presets
        /// are used: 0.5/0.7/0.7/0.9 for Idle and Jump, 0.5/0.7/0.9/1.1 for Shoot, and
        /// 0.2/0.3/0.2/0.3 for the other Spine moves.
        /// </summary>
        public Spine.Unity.Modules.SkeletonUtilityGroundConstraint LeftLegIkConstraint,
            LeftFootIkConstraint,
            RightLegIkConstraint,
            RightFootIkConstraint;

        /// <summary>
        /// Looked up only when SkeletonAnim is set, which is also the only case in which
        /// HandleEvent is subscribed.
        /// </summary>
        private CharacterControl _controller;
        
        [SpineEvent] private const string ShootMovementEventName = "ShootMovement";
        [SpineEvent] private const string ComboMovementEventName = "ComboMovement";
        
        private void Start()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
            // Without a skeleton, Start skips both the event subscription and the controller
            // lookup, so no Spine events reach CharacterControl.
            if (SkeletonAnim == null) return;

            SkeletonAnim.state.Event += HandleEvent;
            _controller = GetComponent<CharacterControl>();
        }
        /// <summary>
        /// Forwards Spine events from the skeleton's animations to CharacterControl by name.
        /// ShootMovement becomes Shooting, ComboMovement becomes Hitting, and other events are
        /// ignored.
        /// </summary>
        void HandleEvent(Spine.TrackEntry entry, Spine.Event e)
        {
            if (e.Data.Name == ShootMovementEventName)
            {
                _controller.RegisterEvent(Enums.CharacterEvent.Shooting);
            }
            if (e.data.name ==  ComboMovementEventName)
            {
                _controller.RegisterEvent(Enums.CharacterEvent.Hitting);   
            } 
        }
        
        /// <summary>
        /// Freezes only the sprite Animator; the next SetAction call sets its speed back to 1.
        /// </summary>
        public void PauseAnimations()
        {
            Animator.speed = 0f;
        }

        /// <summary>
        /// Switches visuals to the given move. angle is read only by Idle, and id only by Attack,
        /// where it selects combo step 1 to 5; any other id plays nothing. Each call first restores
        /// the Animator speed and shows the sprite renderer, so moves that never hide it appear
        /// through the sprite Animator.
        /// </summary>
        public void SetAction(Enums.MoveType type, float angle = 0f, int id = 0)
        {
            Animator.speed = 1;

            _spriteRenderer.enabled = true;
            
            switch (type)
            {
                case Enums.MoveType.Idle:
                    CurrentAngle = angle;
                    _spriteRenderer.enabled = false;
                    // Destroys the newest effect object, if it still exists, before idling; older
                    // effects keep running until their own 3-second timer.
                    if (fxObj != null) Destroy(fxObj);
                    
                    // The angle picks the idle clip: above 5 plays Idle_Down, below -5 plays
                    // Idle_Up, and -5 to 5 plays plain Idle. For example, angle 10 gives
                    // Idle_Down. The Spine Idle track is the same in all three cases.
                    if (angle > 5)
                    {
                        Animator.Play("Idle_Down");
                        
                        // The Spine setup runs only on entering Idle; while already idle, only the
                        // Animator clip follows the angle.
                        if (CurrentAnimation != Enums.Animations.Idle)
                        {
                            LeftLegIkConstraint.castDistance = 0.5f;
                            LeftFootIkConstraint.castDistance = 0.7f;
                            RightLegIkConstraint.castDistance = 0.7f;
                            RightFootIkConstraint.castDistance = 0.9f;
                            
                            CurrentAnimation = Enums.Animations.Idle;
                            SkeletonAnim.gameObject.SetActive(true);
                            Debug.Log("idle");
                            SkeletonAnim.AnimationState.SetAnimation(0, "Idle", true);                        
                        }
                    }
                    else if (angle < -5)
                    {
                        Animator.Play("Idle_Up");
                        
                        if (CurrentAnimation != Enums.Animations.Idle)
                        {
                            LeftLegIkConstraint.castDistance = 0.5f;
                            LeftFootIkConstraint.castDistance = 0.7f;
                            RightLegIkConstraint.castDistance = 0.7f;
                            RightFootIkConstraint.castDistance = 0.9f;
                            
                            CurrentAnimation = Enums.Animations.Idle;
                            SkeletonAnim.gameObject.SetActive(true);
                            Debug.Log("idle");
                            SkeletonAnim.AnimationState.SetAnimation(0, "Idle", true);                        
                        }
                    }
                    else
                    {
                        if (CurrentAnimation != Enums.Animations.Idle)
                        {
                            LeftLegIkConstraint.castDistance = 0.5f;
                            LeftFootIkConstraint.castDistance = 0.7f;
                            RightLegIkConstraint.castDistance = 0.7f;
                            RightFootIkConstraint.castDistance = 0.9f;
                            
                            CurrentAnimation = Enums.Animations.Idle;
                            SkeletonAnim.gameObject.SetActive(true);
                            Debug.Log("idle");
                            SkeletonAnim.AnimationState.SetAnimation(0, "Idle", true);                        
                        }
                        Animator.Play("Idle");
                    }
                    break;
                
                case Enums.MoveType.Falling:
                    _spriteRenderer.enabled = false;
                    if (CurrentAnimation != Enums.Animations.Falling)
                    {
                        LeftLegIkConstraint.castDistance = 0.2f;
                        LeftFootIkConstraint.castDistance = 0.3f;
                        RightLegIkConstraint.castDistance = 0.2f;
                        RightFootIkConstraint.castDistance = 0.3f;
                        
                        CurrentAnimation = Enums.Animations.Falling;
                        SkeletonAnim.gameObject.SetActive(true);
                        Debug.Log("Falling");
                        SkeletonAnim.AnimationState.SetAnimation(0, "Fall", true);                    
                    }
                    break;

                case Enums.MoveType.Attack:
                    switch (id)
                    {
                        case 1:
                            AddFxToQueue(Enums.Animations.First_Hit);
                            _spriteRenderer.enabled = false;
                            if (CurrentAnimation != Enums.Animations.First_Hit)
                            {
                                LeftLegIkConstraint.castDistance = 0.2f;
                                LeftFootIkConstraint.castDistance = 0.3f;
                                RightLegIkConstraint.castDistance = 0.2f;
                                RightFootIkConstraint.castDistance = 0.3f;
                                
                                CurrentAnimation = Enums.Animations.First_Hit;
                                SkeletonAnim.gameObject.SetActive(true);
                                Debug.Log("FirstHit");
                                SkeletonAnim.AnimationState.SetAnimation(0, "FirstHit", true);                    
                            }
                            break;
                        case 2:
                            // Random.Range with ints excludes the upper bound, so this picks
                            // variant 1 or 2 and plays Second_Hit1 or Second_Hit2. The same
                            // variant is handed to the effect so both match.
                            int secondHitVariant = UnityEngine.Random.Range(1, 3);
                            AddFxToQueue(Enums.Animations.Second_Hit, secondHitVariant);
                            Animator.Play("Second_Hit" + secondHitVariant);
                            break;
                        case 3:
                            int thirdHitVariant = UnityEngine.Random.Range(1, 3);
                            AddFxToQueue(Enums.Animations.Third_Hit, thirdHitVariant);
                            Animator.Play("Third_Hit" + thirdHitVariant);
                            break;
                        case 4:
                            // An upper bound of 4 gives variants 1 to 3. Variant 2 suppresses the
                            // follow-up shockwave clip in FxPlayer.
                            int finalHitVariant = UnityEngine.Random.Range(1, 4);
                            AddFxToQueue(Enums.Animations.Final_Hit, finalHitVariant);
                            Animator.Play("Final_Hit" + finalHitVariant);
                            break;
                        // Plays the first hit through the sprite Animator instead of the Spine
                        // FirstHit track used by id 1; both queue the same effect.
                        case 5:
                            AddFxToQueue(Enums.Animations.First_Hit);
                            Animator.Play("First_Hit");
                            break;
                    }
                    break;

                case Enums.MoveType.Walk:
                    _spriteRenderer.enabled = false;
                    if (CurrentAnimation != Enums.Animations.Walk)
                    {
                        LeftLegIkConstraint.castDistance = 0.2f;
                        LeftFootIkConstraint.castDistance = 0.3f;
                        RightLegIkConstraint.castDistance = 0.2f;
                        RightFootIkConstraint.castDistance = 0.3f;
                        
                        CurrentAnimation = Enums.Animations.Walk;
                        SkeletonAnim.gameObject.SetActive(true);
                        Debug.Log("Run");
                        SkeletonAnim.AnimationState.SetAnimation(0, "Run", true);                    
                    }
                    break;

                case Enums.MoveType.Jump:
                    _spriteRenderer.enabled = false;
                    // Ends the newest effect early, as Idle, DamageRecieve and Death also do.
                    if (fxObj != null) Destroy(fxObj);
                    if (CurrentAnimation != Enums.Animations.Jump)
                    {
                        LeftLegIkConstraint.castDistance = 0.5f;
                        LeftFootIkConstraint.castDistance = 0.7f;
                        RightLegIkConstraint.castDistance = 0.7f;
                        RightFootIkConstraint.castDistance = 0.9f;
                        
                        CurrentAnimation = Enums.Animations.Jump;
                        SkeletonAnim.gameObject.SetActive(true);
                        Debug.Log("Jump");
                        SkeletonAnim.AnimationState.SetAnimation(0, "Jump", true);                    
                    }
                    break;
                
                case Enums.MoveType.Jump_Second:
                    _spriteRenderer.enabled = false;
                    if (CurrentAnimation != Enums.Animations.Jump_Second)
                    {
                        LeftLegIkConstraint.castDistance = 0.2f;
                        LeftFootIkConstraint.castDistance = 0.3f;
                        RightLegIkConstraint.castDistance = 0.2f;
                        RightFootIkConstraint.castDistance = 0.3f;
                        
                        CurrentAnimation = Enums.Animations.Jump_Second;
                        SkeletonAnim.gameObject.SetActive(true);
                        Debug.Log("Second Jump");
                        SkeletonAnim.AnimationState.SetAnimation(0, "Jump_Second", true);                    
                    }
                    // Queued on every call, unlike the Spine switch above, so each call spawns a
                    // new effect object.
                    AddFxToQueue(Enums.Animations.Jump_Second);
                    break;
                
                // Landing reuses the Walk state and the Run track, so landing right after walking
                // does not restart the run loop, and walking right after landing does not either.
                case Enums.MoveType.Land:
                    _spriteRenderer.enabled = false;
                    if (CurrentAnimation != Enums.Animations.Walk)
                    {
                        LeftLegIkConstraint.castDistance = 0.2f;
                        LeftFootIkConstraint.castDistance = 0.3f;
                        RightLegIkConstraint.castDistance = 0.2f;
                        RightFootIkConstraint.castDistance = 0.3f;
                        
                        CurrentAnimation = Enums.Animations.Walk;
                        SkeletonAnim.gameObject.SetActive(true);
                        Debug.Log("Run");
                        SkeletonAnim.AnimationState.SetAnimation(0, "Run", true);                    
                    }
                    break;
                
                case Enums.MoveType.Climbing:
                    Animator.Play("Climbing");
                    break;
                
                // Shoot uses its own cast-distance preset and queues an effect on every call; that
                // effect's clip starts 1.6 s later.
                case Enums.MoveType.Shoot:
                    _spriteRenderer.enabled = false;
                    if (CurrentAnimation != Enums.Animations.Shoot)
                    {
                        LeftLegIkConstraint.castDistance = 0.5f;
                        LeftFootIkConstraint.castDistance = 0.7f;
                        RightLegIkConstraint.castDistance = 0.9f;
                        RightFootIkConstraint.castDistance = 1.1f;
                        
                        CurrentAnimation = Enums.Animations.Shoot;
                        SkeletonAnim.gameObject.SetActive(true);
                        Debug.Log("Shoot");
                        SkeletonAnim.AnimationState.SetAnimation(0, "Shoot", true);                    
                    }
                    AddFxToQueue(Enums.Animations.Shoot);
                    break;

                case Enums.MoveType.DamageRecieve:
                    if (fxObj != null) Destroy(fxObj);
                    _spriteRenderer.enabled = false;
                    if (CurrentAnimation != Enums.Animations.RecievingDamage)
                    {
                        LeftLegIkConstraint.castDistance = 0.2f;
                        LeftFootIkConstraint.castDistance = 0.3f;
                        RightLegIkConstraint.castDistance = 0.2f;
                        RightFootIkConstraint.castDistance = 0.3f;
                        
                        CurrentAnimation = Enums.Animations.RecievingDamage;
                        SkeletonAnim.gameObject.SetActive(true);
                        Debug.Log("Damaged");
                        SkeletonAnim.AnimationState.SetAnimation(0, "Damaged", true);                    
                    }
                    break;
                
                // Death goes through the sprite Animator only and leaves the skeleton and
                // CurrentAnimation as they were.
                case Enums.MoveType.Death:
                    if (fxObj != null) Destroy(fxObj);
                    Animator.Play("Death");
                    break;
                
                case Enums.MoveType.Pull:
                    _spriteRenderer.enabled = false;
                    if (CurrentAnimation != Enums.Animations.Pull)
                    {
                        LeftLegIkConstraint.castDistance = 0.2f;
                        LeftFootIkConstraint.castDistance = 0.3f;
                        RightLegIkConstraint.castDistance = 0.2f;
                        RightFootIkConstraint.castDistance = 0.3f;
                        
                        CurrentAnimation = Enums.Animations.Pull;
                        SkeletonAnim.gameObject.SetActive(true);
                        Debug.Log("Pull");
                        SkeletonAnim.AnimationState.SetAnimation(0, "Pull", true);                    
                    }
                    break;
                
                case Enums.MoveType.Push:
                    _spriteRenderer.enabled = false;
                    if (CurrentAnimation != Enums.Animations.Push)
                    {
                        LeftLegIkConstraint.castDistance = 0.2f;
                        LeftFootIkConstraint.castDistance = 0.3f;
                        RightLegIkConstraint.castDistance = 0.2f;
                        RightFootIkConstraint.castDistance = 0.3f;
                        
                        CurrentAnimation = Enums.Animations.Push;
                        SkeletonAnim.gameObject.SetActive(true);
                        Debug.Log("Push");
                        SkeletonAnim.AnimationState.SetAnimation(0, "Push", true);                    
                    }
                    break;
                
                case Enums.MoveType.Jump_Hit:
                    Animator.Play("Jump_Hit");
                    break;
            }
        }

        /// <summary>
        /// Holds the newest effect only, because each AddFxToQueue call overwrites it; SetAction
        /// can therefore end only the latest effect early.
        /// </summary>
        private GameObject fxObj;
        /// <summary>
        /// Spawns one effect at the character, schedules its clip through FxPlayer, and destroys it
        /// after 3 seconds whether or not the clip ever played.
        /// </summary>
        private void AddFxToQueue(Enums.Animations animation, int id = 0)
        {
            fxObj = Instantiate(FxAnimPrefab, transform.position, Quaternion.identity);
            // The second-jump effect stays in world space where the jump began; every other effect
            // is parented so it follows the character.
            if (animation != Enums.Animations.Jump_Second) fxObj.transform.SetParent(transform);
            // Mirrors the effect sprite when the character's x scale is negative.
            if (transform.localScale.x < 0) fxObj.GetComponent<SpriteRenderer>().flipX = true;
            // Sets the world z to -1.1 after parenting, whatever the character's own z is.
            fxObj.transform.position = new Vector3(fxObj.transform.position.x, fxObj.transform.position.y, -1.1f);
            var animator = fxObj.GetComponent<Animator>();
            // The coroutine runs on this component, so it stops if this object is deactivated or
            // destroyed, even while the effect object lives on.
            StartCoroutine(FxPlayer(animation, id, animator));
            Destroy(fxObj, 3f);
        }

        /// <summary>
        /// Waits a fixed delay for each effect type, then plays the matching clip on the effect's
        /// Animator. Combo steps append the variant to the clip name; for example, Third_Hit with
        /// id 2 plays Third_Hit2 after 0.25 s. WaitForSeconds uses scaled time, so the delays
        /// stretch while time is slowed. An id of -1 ends the coroutine without playing anything.
        /// </summary>
        private IEnumerator FxPlayer(Enums.Animations current, int id, Animator fxAnimator)
        {
            if (id != -1)
            {
                switch (current)
                {
                    case Enums.Animations.First_Hit:
                        yield return new WaitForSeconds(.2f);
                        // The effect may already be destroyed by SetAction or by its timer. A
                        // destroyed Animator compares equal to null in Unity, so the clip is
                        // skipped.
                        if (fxAnimator != null)
                        {
                            fxAnimator.Play("First_Hit");
                        }

                        break;
                    case Enums.Animations.Second_Hit:
                        yield return new WaitForSeconds(.1f);
                        if (fxAnimator != null)
                        {
                            fxAnimator.Play("Second_Hit" + id);
                        }

                        break;
                    case Enums.Animations.Third_Hit:
                        yield return new WaitForSeconds(.25f);
                        if (fxAnimator != null)
                        {
                            fxAnimator.Play("Third_Hit" + id);
                        }

                        break;
                    case Enums.Animations.Final_Hit:
                        yield return new WaitForSeconds(.2f);
                        if (fxAnimator != null)
                        {
                            fxAnimator.Play("Final_Hit" + id);
                        }
                        // Chains a shockwave effect after the final hit, using variant 1 or 2.
                        // Final variant 2 passes -1 instead, which spawns the shockwave object but
                        // never plays a clip on it before its 3-second destroy. The shockwave also
                        // replaces fxObj.
                        var shockWaveVariant = Random.Range(1, 3);
                        if (id == 2) shockWaveVariant = -1;
                        AddFxToQueue(Enums.Animations.ShockWave, shockWaveVariant);
                        break;
                    case Enums.Animations.ShockWave:
                        yield return new WaitForSeconds(.35f);
                        if (id != -1)
                        {
                            if(fxAnimator != null) fxAnimator.Play("ShockWave" + id);
                        }
                        break;
                    case Enums.Animations.Jump_Second:
                        // Plays immediately, with no delay.
                        fxAnimator.Play("Second_Jump");
                        break;
                    case Enums.Animations.Shoot:
                        yield return new WaitForSeconds(1.6f);
                        if (fxAnimator != null) fxAnimator.Play("Shoot");
                        break;
                }
            }
        }
    }
}
