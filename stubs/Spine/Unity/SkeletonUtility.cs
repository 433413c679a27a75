// Stand-in for Spine.Unity.SkeletonUtility, SkeletonUtilityBone and SkeletonUtilityConstraint (spine-unity 3.7): transforms standing for a skeleton's bones, and constraints updated every frame.
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>Sits beside a SkeletonAnimation; the utility bones below it stand for its bones.</summary>
    public class SkeletonUtility : MonoBehaviour
    {
        /// <summary>The skeleton's component; when unset, the one on the same object.</summary>
        public SkeletonRenderer skeletonRenderer;

        internal SkeletonRenderer Renderer
        {
            get
            {
                if (skeletonRenderer == null)
                {
                    skeletonRenderer = GetComponent<SkeletonRenderer>();
                }
                return skeletonRenderer;
            }
        }
    }

    /// <summary>A transform standing for a bone. The mode is kept as a value: with no animated pose,
    /// neither following the bone nor overriding it moves anything.</summary>
    public class SkeletonUtilityBone : MonoBehaviour
    {
        public enum Mode
        {
            Follow,
            Override,
        }

        public string boneName;
        public Mode mode;

        /// <summary>The bone named boneName in the skeleton of the SkeletonUtility above, found at Awake.</summary>
        [System.NonSerialized]
        public Bone bone;

        private void Awake()
        {
            SkeletonUtility utility = GetComponentInParent<SkeletonUtility>();
            if (bone == null && !string.IsNullOrEmpty(boneName) && utility != null && utility.Renderer != null)
            {
                bone = utility.Renderer.Skeleton.FindBone(boneName);
            }
        }
    }

    /// <summary>Adjusts a utility bone each frame (after Update) while the SkeletonUtility above it,
    /// if any, and that utility's skeleton component are enabled.</summary>
    [RequireComponent(typeof(SkeletonUtilityBone))]
    public abstract class SkeletonUtilityConstraint : MonoBehaviour
    {
        protected SkeletonUtilityBone bone;
        private SkeletonUtility hierarchy;

        protected virtual void OnEnable()
        {
            bone = GetComponent<SkeletonUtilityBone>();
            hierarchy = GetComponentInParent<SkeletonUtility>();
        }

        public abstract void DoUpdate();

        private void LateUpdate()
        {
            if (hierarchy != null && (!hierarchy.isActiveAndEnabled || hierarchy.Renderer != null && !hierarchy.Renderer.isActiveAndEnabled))
            {
                return;
            }
            DoUpdate();
        }
    }
}
