/*
 * Disables the Spine skeleton animation while its renderer is out of view of every camera, and
 * enables it again once the renderer is visible. The skeleton utility follows the same state only
 * when assigned.
 */
using UnityEngine;

using Spine.Unity;


public class GALRORENSpineOptimizer : MonoBehaviour
{
    public SkeletonAnimation skeletonAnimation;
    public SkeletonUtility skeletonUtility;

    void OnBecameInvisible()
    {
        skeletonAnimation.enabled = false;

        if (skeletonUtility != null)
        {
            skeletonUtility.enabled = false;
        }
    }

    void OnBecameVisible()
    {
        skeletonAnimation.enabled = true;

        if (skeletonUtility != null)
        {
            skeletonUtility.enabled = true;
        }
    }
}
