/*
 * Enlarges a given size when the screen aspect is narrower than 16:9; equal or wider screens
 * return it unchanged.
 */
using UnityEngine;
namespace Assets.Scripts
{
    public class AspectRatioFitter
    {
        private static float _currectAspect;
        private static float _standart = 16.0f/9.0f;
        public static float GetSizeToFit(float reliableSize)
        {
            var localSize = reliableSize;
            SetCurrentAspect();
            if (_currectAspect < _standart)
            {
                // At 4:3, a size of 10 becomes 10 × 1.778 / 1.333 ≈ 13.33.
                localSize *= _standart / _currectAspect;
            }
            return localSize;
        }

        static void SetCurrentAspect()
        {
            _currectAspect = (float) Screen.width/Screen.height;
        }
    }
}
