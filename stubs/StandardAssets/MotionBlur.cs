// Stand-in for UnityStandardAssets.ImageEffects.MotionBlur (Unity Standard Assets, Effects): a camera's motion blur, its settings kept as values.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class MotionBlur : ImageEffectBase
    {
        /// <summary>How much of the previous frames stays in the picture.</summary>
        [Range(0f, 0.92f)]
        public float blurAmount = 0.8f;
    }
}
