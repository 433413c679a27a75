/*
 * Moves a character by a displacement on each call to move and reports what it touched. move first
 * saves last frame's ground state and clears collisionState and the hit list. MoveHorizontally and
 * then MoveVertically shrink deltaMovement in place through Cast, so the vertical rays already
 * start where the horizontal step leaves the character. Only then is the object translated,
 * velocity derived and onControllerCollidedEvent raised once per recorded hit.
 * ignoreOneWayPlatformsThisFrame lasts for a single move, so a caller sets it before the move it
 * should affect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.CharacterControlling
{
    /// <summary>
    /// A kinematic controller for characters: move takes a displacement, casts rays from the edges of
    /// the capsule collider and stops the motion at the colliders of platformMask (and of
    /// oneWayPlatformMask while falling onto them), keeping skinWidth between. It reports what it
    /// touched in collisionState and hands on the trigger messages of its object as events.
    /// </summary>
    public class CharacterController2D : MonoBehaviour
    {
        /// <summary>
        /// What the last move touched.
        /// </summary>
        public class CharacterCollisionState2D
        {
            public bool right;
            public bool left;
            public bool above;
            public bool below;
            public bool becameGroundedThisFrame;
            /// <summary>
            /// Copied from below at the start of each move; Reset leaves it untouched, so the copy
            /// survives the clearing.
            /// </summary>
            public bool wasGroundedLastFrame;
            public float slopeAngle;

            public void Reset()
            {
                right = left = above = below = becameGroundedThisFrame = false;
                slopeAngle = 0f;
            }
        }

        /// <summary>
        /// Rays are spread evenly over the inner bounds, and the spacing divides by the count minus
        /// one, so each count must be at least 2.
        /// </summary>
        private const int HorizontalRays = 5;
        private const int VerticalRays = 4;

        public event Action<RaycastHit2D> onControllerCollidedEvent;
        public event Action<Collider2D> onTriggerEnterEvent;
        public event Action<Collider2D> onTriggerStayEvent;
        public event Action<Collider2D> onTriggerExitEvent;

        public float skinWidth = 0.02f;
        public LayerMask platformMask = 0;
        public LayerMask oneWayPlatformMask = 0;
        /// <summary>
        /// The steepest ground, in degrees, that a horizontal move walks up.
        /// </summary>
        public float slopeLimit = 30f;
        public CapsuleCollider2D CapsuleCollider;

        [HideInInspector]
        public bool ignoreOneWayPlatformsThisFrame;
        [HideInInspector]
        public Vector3 velocity;
        [HideInInspector]
        public Transform GroundedTo;

        public CharacterCollisionState2D collisionState = new CharacterCollisionState2D();

        /// <summary>
        /// Every ray that shortens the motion adds its hit, so one collider met by several rays
        /// appears here several times.
        /// </summary>
        private readonly List<RaycastHit2D> _hitsThisMove = new List<RaycastHit2D>();

        public bool isGrounded
        {
            get { return collisionState.below; }
        }

        private void Awake()
        {
            if (CapsuleCollider == null)
            {
                CapsuleCollider = GetComponent<CapsuleCollider2D>();
            }
        }

        private void OnTriggerEnter2D(Collider2D col)
        {
            if (onTriggerEnterEvent != null)
            {
                onTriggerEnterEvent(col);
            }
        }

        private void OnTriggerStay2D(Collider2D col)
        {
            if (onTriggerStayEvent != null)
            {
                onTriggerStayEvent(col);
            }
        }

        private void OnTriggerExit2D(Collider2D col)
        {
            if (onTriggerExitEvent != null)
            {
                onTriggerExitEvent(col);
            }
        }

        /// <summary>
        /// Moves by deltaMovement as far as the platforms allow. velocity becomes the distance moved
        /// over the frame time.
        /// </summary>
        public void move(Vector3 deltaMovement)
        {
            // Saved before Reset, which would otherwise clear below before it could be read.
            collisionState.wasGroundedLastFrame = collisionState.below;
            collisionState.Reset();
            _hitsThisMove.Clear();

            if (deltaMovement.x != 0f)
            {
                MoveHorizontally(ref deltaMovement);
            }
            // A character that was grounded casts down even with no vertical motion. With y at 0
            // the ray is only skinWidth long, so it finds the ground it stands on and keeps below
            // true. A hit 0.01 away with skinWidth 0.02 sets y to 0.01, lifting the character back
            // to a full skin gap.
            if (deltaMovement.y != 0f || collisionState.wasGroundedLastFrame)
            {
                MoveVertically(ref deltaMovement);
            }

            transform.Translate(new Vector3(deltaMovement.x, deltaMovement.y, 0f), Space.World);

            // Guards against dividing by a zero frame time; in that case velocity keeps its
            // previous value.
            if (Time.deltaTime > 0f)
            {
                velocity = deltaMovement / Time.deltaTime;
            }
            if (!collisionState.wasGroundedLastFrame && collisionState.below)
            {
                collisionState.becameGroundedThisFrame = true;
            }
            // Cleared here so the flag covers only the move just made.
            ignoreOneWayPlatformsThisFrame = false;

            // Listeners run only after the position and collisionState are final for this move.
            if (onControllerCollidedEvent != null)
            {
                foreach (RaycastHit2D hit in _hitsThisMove)
                {
                    onControllerCollidedEvent(hit);
                }
            }
        }

        /// <summary>
        /// Moves straight down, at least once, until the character stands on something (at most
        /// 100 units).
        /// </summary>
        public void warpToGrounded()
        {
            // The i == 0 term forces one step even when already grounded. Each step asks for 1
            // unit down, the vertical rays clamp it at the ground, and the loop ends on the first
            // step that reports below.
            for (int i = 0; i < 100 && (i == 0 || !isGrounded); i++)
            {
                move(new Vector3(0f, -1f, 0f));
            }
        }

        /// <summary>
        /// Rays start skinWidth inside the collider so they still hit a surface the collider is
        /// touching; each extent shrinks by skinWidth, so the size shrinks by twice that.
        /// </summary>
        private Bounds InnerBounds()
        {
            Bounds bounds = CapsuleCollider.bounds;
            bounds.extents -= new Vector3(skinWidth, skinWidth, 0f);
            return bounds;
        }

        private void MoveHorizontally(ref Vector3 deltaMovement)
        {
            bool goingRight = deltaMovement.x > 0f;
            Bounds inner = InnerBounds();
            float rayDistance = Mathf.Abs(deltaMovement.x) + skinWidth;
            Vector2 direction = goingRight ? Vector2.right : Vector2.left;
            float x = goingRight ? inner.max.x : inner.min.x;
            // With an inner height of 1.6 the step is 0.4, giving rays at min.y, +0.4, +0.8, +1.2
            // and max.y.
            float step = inner.size.y / (HorizontalRays - 1);

            for (int i = 0; i < HorizontalRays; i++)
            {
                var origin = new Vector2(x, inner.min.y + i * step);
                RaycastHit2D hit = Cast(origin, direction, rayDistance, platformMask, false);
                if (!hit)
                {
                    continue;
                }
                // The lowest ray may meet ground that is gentle enough to walk up.
                float angle = Vector2.Angle(hit.normal, Vector2.up);
                // Only the lowest ray can climb; a gentle slope met by a higher ray, or any steep
                // surface, blocks like a wall.
                if (i == 0 && angle < slopeLimit)
                {
                    // A climbable hit leaves x unshortened and records no hit; only y is raised.
                    ClimbSlope(ref deltaMovement, angle);
                    continue;
                }
                // Going right with x of 0.5 and skinWidth 0.02, a hit at 0.3 gives x of 0.28 and a
                // ray length of 0.3, so later rays only catch nearer hits.
                deltaMovement.x = goingRight ? hit.distance - skinWidth : skinWidth - hit.distance;
                rayDistance = Mathf.Abs(deltaMovement.x) + skinWidth;
                if (goingRight)
                {
                    collisionState.right = true;
                }
                else
                {
                    collisionState.left = true;
                }
                _hitsThisMove.Add(hit);
                // Once the remaining move is about zero, flush against the wall, no later ray can
                // shorten it, so the loop stops.
                if (rayDistance < skinWidth + 0.001f)
                {
                    break;
                }
            }
        }

        private void ClimbSlope(ref Vector3 deltaMovement, float angle)
        {
            // Rise needed over the horizontal distance: x of 0.1 on a 20 degree slope gives about
            // 0.036. A larger upward y, such as a jump, is kept, and the character is then not
            // marked grounded.
            float climb = Mathf.Abs(deltaMovement.x) * (float)Math.Tan(angle * Mathf.Deg2Rad);
            if (deltaMovement.y <= climb)
            {
                deltaMovement.y = climb;
                collisionState.below = true;
                // Positive when climbing to the right, negative to the left.
                collisionState.slopeAngle = deltaMovement.x > 0 ? angle : -angle;
            }
        }

        private void MoveVertically(ref Vector3 deltaMovement)
        {
            bool goingUp = deltaMovement.y > 0f;
            Bounds inner = InnerBounds();
            float rayDistance = Mathf.Abs(deltaMovement.y) + skinWidth;
            Vector2 direction = goingUp ? Vector2.up : Vector2.down;
            LayerMask mask = platformMask;
            // One-way platforms only count while moving down and not ignored for this move.
            bool oneWay = !goingUp && !ignoreOneWayPlatformsThisFrame;
            if (oneWay)
            {
                mask |= oneWayPlatformMask;
            }
            float y = goingUp ? inner.max.y : inner.min.y;
            // Shifted by the already clamped horizontal move, so the rays cast from the column the
            // character will occupy.
            float left = inner.min.x + deltaMovement.x;
            float step = inner.size.x / (VerticalRays - 1);

            for (int i = 0; i < VerticalRays; i++)
            {
                var origin = new Vector2(left + i * step, y);
                RaycastHit2D hit = Cast(origin, direction, rayDistance, mask, oneWay);
                if (!hit)
                {
                    continue;
                }
                // Going down, skinWidth minus the distance is negative for any hit farther than
                // skinWidth: a fall of 0.5 meeting ground 0.3 below gives -0.28.
                deltaMovement.y = goingUp ? hit.distance - skinWidth : skinWidth - hit.distance;
                rayDistance = Mathf.Abs(deltaMovement.y) + skinWidth;
                if (goingUp)
                {
                    collisionState.above = true;
                }
                else
                {
                    collisionState.below = true;
                    GroundedTo = hit.transform;
                    // A normal leaning right gives a negative angle: on a 30 degree slope facing
                    // right, slopeAngle is -30.
                    collisionState.slopeAngle = Vector2.Angle(hit.normal, Vector2.up) * (hit.normal.x > 0 ? -1f : 1f);
                }
                _hitsThisMove.Add(hit);
                if (rayDistance < skinWidth + 0.001f)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// The nearest solid collider on the ray. A one-way platform only stops the ray when it
        /// starts above it, so the character jumps up through it and lands on it.
        /// </summary>
        private RaycastHit2D Cast(Vector2 origin, Vector2 direction, float distance, LayerMask mask, bool oneWay)
        {
            // Returns the first hit in the array that passes the filters below.
            foreach (RaycastHit2D hit in Physics2D.RaycastAll(origin, direction, distance, mask))
            {
                // IsChildOf is true for the transform itself, so the character's own colliders and
                // those of its children are skipped, along with triggers.
                if (hit.collider.isTrigger || hit.collider.transform.IsChildOf(transform))
                {
                    continue;
                }
                // A layer counts as one-way when its bit is set in oneWayPlatformMask; layer 9 is
                // bit 1 << 9, which is 512.
                bool isOneWay = ((1 << hit.collider.gameObject.layer) & oneWayPlatformMask) != 0;
                // A distance of 0 means the ray starts inside the platform. The character is then
                // partly within it, so it passes through instead of snapping onto the top.
                if (oneWay && isOneWay && hit.distance <= 0f)
                {
                    continue;
                }
                return hit;
            }
            // A default hit has no collider and converts to false in the callers' checks.
            return new RaycastHit2D();
        }
    }
}
