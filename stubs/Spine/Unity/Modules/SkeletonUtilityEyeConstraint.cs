// Stand-in for Spine.Unity.Modules.SkeletonUtilityEyeConstraint (spine-unity 3.7): moves eye transforms from their rest places toward a target, at most radius away.
using UnityEngine;

namespace Spine.Unity.Modules
{
    public class SkeletonUtilityEyeConstraint : SkeletonUtilityConstraint
    {
        public Transform[] eyes = new Transform[0];
        public float radius = 0.5f;

        /// <summary>What the eyes look at; when unset, targetPosition.</summary>
        public Transform target;

        public Vector3 targetPosition;
        public float speed = 10f;

        private Vector3[] origins = new Vector3[0];
        private Vector3 centerPoint;

        /// <summary>Takes the eyes' present local positions as their rest places.</summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            origins = new Vector3[eyes.Length];
            centerPoint = Vector3.zero;
            for (int i = 0; i < eyes.Length; i++)
            {
                origins[i] = eyes[i].localPosition;
                centerPoint += origins[i] / eyes.Length;
            }
        }

        public override void DoUpdate()
        {
            if (target != null)
            {
                targetPosition = target.position;
            }
            Vector3 look = targetPosition - transform.TransformPoint(centerPoint);
            if (look.magnitude > 1f)
            {
                look.Normalize();
            }
            for (int i = 0; i < eyes.Length && i < origins.Length; i++)
            {
                Vector3 goal = transform.TransformPoint(origins[i]) + look * radius;
                eyes[i].position = Vector3.MoveTowards(eyes[i].position, goal, speed * Time.deltaTime);
            }
        }
    }
}
