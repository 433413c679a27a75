// Stand-in for Spine.Unity.SkeletonAnimation (spine-unity 3.7): a skeleton whose AnimationState advances each frame by the frame's time times timeScale.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : SkeletonRenderer
    {
        [NonSerialized]
        public AnimationState state;

        /// <summary>The animation track 0 starts with at Awake (the inspector's Animation Name).</summary>
        [SerializeField]
        protected string _animationName;

        /// <summary>Whether the animation set through AnimationName loops.</summary>
        public bool loop;

        public float timeScale = 1f;

        public AnimationState AnimationState
        {
            get
            {
                Initialize();
                return state;
            }
        }

        /// <summary>The animation on track 0, null when the track is empty. Setting it plays that
        /// animation with loop unless it is playing already; an empty name clears the track.</summary>
        public string AnimationName
        {
            get
            {
                if (state == null)
                {
                    return _animationName;
                }
                TrackEntry entry = state.GetCurrent(0);
                return entry == null ? null : entry.animation.name;
            }
            set
            {
                if (state == null)
                {
                    _animationName = value;
                    return;
                }
                if (value == AnimationName)
                {
                    return;
                }
                _animationName = value;
                if (string.IsNullOrEmpty(value))
                {
                    state.ClearTrack(0);
                }
                else
                {
                    state.SetAnimation(0, value, loop);
                }
            }
        }

        public override void Initialize()
        {
            if (state != null)
            {
                return;
            }
            base.Initialize();
            state = new AnimationState(skeletonData);
            if (!string.IsNullOrEmpty(_animationName))
            {
                state.SetAnimation(0, _animationName, loop);
            }
        }

        private void Update()
        {
            Update(Time.deltaTime);
        }

        /// <summary>Advances the animation state by deltaTime times timeScale and fires the callbacks
        /// that time passes.</summary>
        public void Update(float deltaTime)
        {
            if (state == null)
            {
                return;
            }
            deltaTime *= timeScale;
            state.Update(deltaTime);
            state.Apply();
        }
    }
}
