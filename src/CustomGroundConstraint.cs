/*
 * Spine skeleton constraint that keeps a bone's transform resting on 2D ground found by raycasts.
 * It eases the height from LastHitY toward the target so the bone does not snap. It then writes
 * the transform's local position into the bone. A warp mode drops the transform onto ground from
 * above. An optional additional pass can shift the point sideways in the character's facing
 * direction, coordinated with a partner constraint through HitXDelta.
 */
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.FSM;
using Spine.Unity;
using UnityEngine;

[RequireComponent(typeof(SkeletonUtilityBone))]
public class CustomGroundConstraint : SkeletonUtilityConstraint
{
    [Tooltip("LayerMask for what objects to raycast against")]
    public LayerMask groundMask;

    [Tooltip("How high above the target bone to begin casting from")]
    public float castDistance = 5f;

    [Tooltip("X-Axis adjustment")]
    public float castOffset;

    [Tooltip("Y-Axis Additional check for possible adjustment")]
    public float additionalCheckOffset;

    [Tooltip("Y-Axis adjustment")]
    public float groundOffset;

    [Tooltip("How fast the target IK position adjusts to the ground.  Use smaller values to prevent snapping")]
    public float adjustSpeed = 5f;

    private Vector3 rayDir = new Vector3(0, -1, 0);

    private Vector3 rayOrigin;

    private float hitY;

    private float hitX;

    /// <summary>
    /// Horizontal shift applied on the latest update. It is nonzero only when the additional pass
    /// moved the point sideways, and a partner constraint reads it.
    /// </summary>
    public float HitXDelta;

    public float XadditionalOffsetting = 0.2f;

    /// <summary>
    /// Height reached on the previous update. Every MoveTowards call starts from it, which limits
    /// each frame's change to adjustSpeed * deltaTime.
    /// </summary>
    public float LastHitY;

    /// <summary>
    /// Resting local position captured on enable. DoReset restores it, and the additional pass
    /// compares against its y.
    /// </summary>
    private Vector3 _normalPos;

    [HideInInspector]
    public bool WarpToGrounded;
    
    public bool NeedsAdditional;
    public CustomGroundConstraint AttachedAdditional;

    protected override void OnEnable ()
    {
        base.OnEnable();
        LastHitY = transform.position.y;
        Transform = transform;
        _normalPos = Transform.localPosition;
    }

    public Transform Transform;
    
    public override void DoUpdate()
    {
        if (WarpToGrounded)
        {
            // A zero-length cast, which can only report ground at the transform's own position.
            RaycastHit2D baseCast = Physics2D.Raycast(Transform.position, Vector2.down,
                    0,
                    groundMask);
            
            if (!baseCast)
            {
                // Not already on ground, so cast down up to castDistance and move toward the hit
                // point. The method returns early, skipping the normal pass while warping. When
                // already on ground, execution falls through to the normal pass.
                baseCast = Physics2D.Raycast(Transform.position, Vector2.down,
                    castDistance,
                    groundMask);

                if (baseCast)
                {
                    Transform.position = new Vector3(
                        Transform.position.x,
                        Mathf.MoveTowards(
                            Transform.position.y,
                            baseCast.point.y,
                            adjustSpeed * Time.deltaTime
                        ),
                        Transform.position.z);

                    if (bone.bone != null)
                    {
                        bone.bone.X = Transform.localPosition.x;
                        bone.bone.Y = Transform.localPosition.y;
                    }

                    LastHitY = baseCast.point.y;
                }
                
                
                
                return;
            }
        }

        // The ray starts castDistance above the bone, shifted by castOffset. Its length is
        // castDistance + groundOffset, so it reaches groundOffset below the bone.
        rayOrigin = Transform.position + new Vector3(castOffset, castDistance, 0);
        
        hitY = float.MinValue;


        RaycastHit2D hit = Physics2D.Raycast(rayOrigin, rayDir,
                                 castDistance + groundOffset,
                                 groundMask);

        hitX = Transform.position.x;
        if (hit.collider!=null)
        {
            // A fraction of 0 means the ray began inside a collider. The height then eases toward
            // the transform's current y instead of a hit point.
            if (hit.fraction == 0)
            {
                hitY = Mathf.MoveTowards(
                    LastHitY,
                    Transform.position.y,
                    adjustSpeed * Time.deltaTime);
            }
            else
            {
                hitY = hit.point.y + groundOffset;
                // Example: LastHitY 1.0, target 0.5, adjustSpeed 5 and deltaTime 0.02 give a step
                // of 0.1, so hitY becomes 0.9.
                hitY = Mathf.MoveTowards(
                    LastHitY,
                    hitY,
                    adjustSpeed * Time.deltaTime);
            }
        }
        else if (FSMCharacterControl.Instance!=null)
        {
            if (FSMCharacterControl.Instance.Fsm.CurrentStateID==StateID.CharacterIdle)
            {
                RaycastHit2D currentIdleHit = Physics2D.Raycast(rayOrigin, rayDir,
                    castDistance + groundOffset,
                    groundMask);
                
                if (currentIdleHit.collider!=null)
                {
                    hitY = currentIdleHit.point.y + groundOffset;
                    hitY = Mathf.MoveTowards(
                        LastHitY,
                        hitY,
                        adjustSpeed * Time.deltaTime);
                }
                else
                {
                    hitY = Mathf.MoveTowards(
                        LastHitY,
                        Transform.position.y,
                        adjustSpeed * Time.deltaTime);                            
                }
            }
            else
            {
                hitY = Mathf.MoveTowards(
                    LastHitY,
                    Transform.position.y,
                    adjustSpeed * Time.deltaTime);            
            }

            // Inside this branch the main ray found nothing, so this pass casts further by
            // additionalCheckOffset. The values it sets replace hitY directly, without easing.
            if (NeedsAdditional && !hit)
            {
                RaycastHit2D additionalHit = Physics2D.Raycast(rayOrigin, Vector2.down,
                    castDistance + groundOffset+ additionalCheckOffset,
                    groundMask);
                
                if (additionalHit)
                {
                    bool shiftedX = false;
                    // The sideways shift is considered only when the found point lies more than
                    // 0.2 from the resting local height. It is taken only if the partner shifted
                    // by at most 0.1 on its latest update.
                    if (Mathf.Abs(Transform.InverseTransformPoint(additionalHit.point).y-_normalPos.y)>0.2f)
                    {
                        if (AttachedAdditional==null||Mathf.Abs(AttachedAdditional.HitXDelta)<=0.1f)
                        {
                            // The sign of the character's x scale picks the shift direction.
                            hitX += XadditionalOffsetting* Mathf.Sign(FSMCharacterControl.Instance.Transform.localScale.x);
                            rayOrigin.x +=
                                XadditionalOffsetting* Mathf.Sign(FSMCharacterControl.Instance.Transform.localScale.x);
                            
                            RaycastHit2D reCheckHit = Physics2D.Raycast(rayOrigin, Vector2.down,
                                castDistance + groundOffset+ additionalCheckOffset,
                                groundMask);

                            if (reCheckHit)
                            {
                                hitY = reCheckHit.point.y + groundOffset;
                            }
                            else
                            {
                                // If the shifted re-check finds nothing, the unshifted hit is
                                // used.
                                hitY = additionalHit.point.y + groundOffset;
                            }
                            shiftedX = true;
                        }
                    }
                    
                    
                    if (!shiftedX)
                    {
                        hitY = additionalHit.point.y + groundOffset;
                    }
                }
                

            }

        }
        else
        {
            hitY = Mathf.MoveTowards(
                LastHitY,
                Transform.position.y,
                adjustSpeed * Time.deltaTime);            
        }

        
        
        
        Vector3 position = Transform.position;
        // Computed before the position is written, so it holds the sideways shift of this update.
        HitXDelta = hitX -Transform.position.x ;
        position.x = hitX;
        position.y = hitY;
        Transform.position = position;

        if (bone.bone != null)
        {
            bone.bone.X = Transform.localPosition.x;
            bone.bone.Y = Transform.localPosition.y;
        }
        
        // Stored so the next update eases from this height.
        LastHitY = hitY;
    }

    /// <summary>
    /// Turns off warping and returns the bone to its resting local position. LastHitY is reset to
    /// the restored height so that the immediate DoUpdate eases from there.
    /// </summary>
    public void DoReset()
    {
        WarpToGrounded = false;
        
        Transform.localPosition = _normalPos;
        
        if (bone.bone != null)
        {
            bone.bone.X =Transform.localPosition.x ;
            bone.bone.Y =Transform.localPosition.y ;
        }

        LastHitY = Transform.position.y;
        DoUpdate();
    }
}
