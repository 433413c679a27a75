using System.Collections.Generic;
using UnityEngine;

namespace GALROREN.Singleton
{
    /// <summary>
    /// The screen resolutions offered for windowed and full screen play, and the one chosen in each
    /// list.
    /// </summary>
    public class GALRORENResolutionManager : GALRORENMonoBehaviourSingleton<GALRORENResolutionManager>
    {
        public List<Vector2> WindowedResolutions = new List<Vector2>();

        public List<Vector2> FullscreenResolutions = new List<Vector2>();

        public int currentWindowedResolution;

        public int currentFullscreenResolution;

        /// <summary>
        /// Both choices start at the entry of the current screen size, if the list has it.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            var current = new Vector2(Screen.width, Screen.height);
            currentWindowedResolution = Mathf.Max(0, WindowedResolutions.IndexOf(current));
            currentFullscreenResolution = Mathf.Max(0, FullscreenResolutions.IndexOf(current));
        }

        public void SetResolution(bool fullScreen)
        {
            Vector2 resolution = fullScreen ? FullscreenResolutions[currentFullscreenResolution] : WindowedResolutions[currentWindowedResolution];
            Screen.SetResolution((int)resolution.x, (int)resolution.y, fullScreen);
        }
    }
}
