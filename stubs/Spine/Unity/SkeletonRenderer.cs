// Stand-in for Spine.Unity.SkeletonRenderer (spine-unity 3.7): the component holding a skeleton built from its skeleton data; nothing is drawn.
using System;
using UnityEngine;

namespace Spine.Unity
{
    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonRenderer : MonoBehaviour
    {
        /// <summary>Host side: the skeleton data (art), in place of the SkeletonDataAsset; define the
        /// animations' lengths and events here. Copies made by Instantiate share its animations.</summary>
        public SkeletonData skeletonData = new SkeletonData();

        [NonSerialized]
        public Skeleton skeleton;

        public Skeleton Skeleton
        {
            get
            {
                Initialize();
                return skeleton;
            }
        }

        /// <summary>Builds the skeleton once: at Awake, or at first use before it.</summary>
        public virtual void Initialize()
        {
            if (skeleton == null)
            {
                skeleton = new Skeleton(skeletonData);
            }
        }

        public virtual void Awake()
        {
            Initialize();
        }
    }
}
