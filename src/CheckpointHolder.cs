/*
 * Drives a checkpoint's Spine animations by chapter. In chapter 4, Init starts a fast smoke loop
 * and a completion handler once the first frame ends, and AnimateInitiation plays the chapter's
 * activation clip. The shared _activated flag lets a completion handler switch track 0 to its idle
 * or loop clip once per activation.
 */
using System.Collections;
using UnityEngine;
using Spine;
using Spine.Unity;

public class CheckpointHolder : MonoBehaviour
{
    public SkeletonAnimation AttachedSpineAnimation;
    bool _activated;

    private void Start()
    {
        StartCoroutine(Init());
    }

    IEnumerator Init()
    {
        // Defers the chapter check to the end of the first frame, after every Start call of that
        // frame has run.
        yield return new WaitForEndOfFrame();
        if (InfoLoadManager.Instance.CurrentChapter == 4)
        {
            // Track 1 loops smoke at four times speed, layered over the checkpoint's own track 0.
            AttachedSpineAnimation.AnimationState.SetAnimation(1, "Smoke", true).timeScale = 4;
            // Fires for any track's completion; track 0's activation switches to idle, once per
            // activation.
            AttachedSpineAnimation.AnimationState.Complete += delegate (TrackEntry entry)
            {
                if (_activated && entry.TrackIndex == 0)
                {
                    AttachedSpineAnimation.AnimationState.SetAnimation(0, "03 - active_idle", true);
                    _activated = false;
                }
            };
        }
    }

    public void AnimateInitiation()
    {
        if (InfoLoadManager.Instance.CurrentChapter == 2)
        {
            AttachedSpineAnimation.AnimationState.SetAnimation(0, "01-active", true);
        }
        if (InfoLoadManager.Instance.CurrentChapter == 4)
        {
            // Set before the clip starts, so Init's handler switches to idle when this non-looping
            // clip completes.
            _activated = true;
            AttachedSpineAnimation.AnimationState.SetAnimation(0, "02 - activation", false);
        }
        if (InfoLoadManager.Instance.CurrentChapter == 5)
        {
            _activated = true;
            AttachedSpineAnimation.AnimationState.SetAnimation(0, "01 - activation", false).Complete += delegate (TrackEntry entry)
            {
                if (_activated)
                {
                    AttachedSpineAnimation.AnimationState.SetAnimation(0, "02 - activated_loop", true);
                    _activated = false;
                }
            };
            AttachedSpineAnimation.AnimationState.SetAnimation(2, "Smoke_activation", false);
            AttachedSpineAnimation.AnimationState.SetAnimation(1, "Smoke", true).timeScale = 4;
        }
    }
}
