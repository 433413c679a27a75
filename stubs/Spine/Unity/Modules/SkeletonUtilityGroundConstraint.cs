// Stand-in for Spine.Unity.Modules.SkeletonUtilityGroundConstraint (spine-unity 3.7): keeps a bone's transform on the ground found by a 2D ray cast down from above it.
using UnityEngine;

namespace Spine.Unity.Modules
{
    public class SkeletonUtilityGroundConstraint : SkeletonUtilityConstraint
    {
        public LayerMask groundMask;

        /// <summary>How far above the bone the downward cast starts.</summary>
        public float castDistance = 5f;

        public float castOffset;
        public float groundOffset;

        /// <summary>How fast, in units a second, the bone's height follows the ground.</summary>
        public float adjustSpeed = 5f;

        private float lastHitY;

        protected override void OnEnable()
        {
            base.OnEnable();
            lastHitY = transform.position.y;
        }

        /// <summary>Eases the height toward the ground hit below (or back toward the bone's own
        /// height), lifting the bone onto it, never pushing it down; the bone takes the transform's
        /// local position.</summary>
        public override void DoUpdate()
        {
            Vector3 position = transform.position;
            Vector3 origin = position + new Vector3(castOffset, castDistance, 0);
            RaycastHit2D hit = Physics2D.Raycast(origin, Vector2.down, castDistance + groundOffset, groundMask);
            float goal = hit.collider != null ? hit.point.y + groundOffset : position.y;
            float hitY = Mathf.MoveTowards(lastHitY, goal, adjustSpeed * Time.deltaTime);
            position.y = Mathf.Max(position.y, Mathf.Min(lastHitY, hitY));
            transform.position = position;
            if (bone != null && bone.bone != null)
            {
                bone.bone.X = transform.localPosition.x;
                bone.bone.Y = transform.localPosition.y;
            }
            lastHitY = hitY;
        }
    }
}
