/*
 * Drives a rotating chapter selector from gamepad input. OnForward and OnBackward turn
 * RotatingBall 1.5 degrees per call and set a flag that Update reads to detect when input stops;
 * at that point the ball's StartRightRoundAn runs if the menu is on the chapter screen. The ball
 * reports chapter changes through OnChapterChangedEvent, and OnChapterSet then fades out the old
 * chapter's highlight and fades in the new one. _prevChap holds the highlighted 1-based chapter,
 * and OnUse opens it through UIManager.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Enums;

[System.Serializable]
public class UIGamepadPizzaRoadmap : UIGamepadRoadmap
{
    public RotatingBall RotatingBall;
    
    public int _prevChap = 1;
    public int currentChapter = 1;

    private bool _wasRotation;
    private bool _wasRotationBefore;

    public Transform[] AddObjInc;
    
    /// <summary>
    /// Replaces the base Start, so no GamepadObjects entry is activated through OnActive here.
    /// </summary>
    public override void Start()
    {
        StartCoroutine(Activation());
    }

    private System.Collections.IEnumerator Activation()
    {
        // Subscribes one frame after start. If the ball is active it highlights _prevChap;
        // otherwise it takes currentChapter as the highlighted chapter without animating it.
        yield return null;
        RotatingBall.OnChapterChangedEvent.AddListener(OnChapterSet);
        if (_prevChap>0 && RotatingBall.gameObject.activeInHierarchy)
        {
            RotatingBall.StartCoroutine(Activation(_prevChap));
        }
        else
        {
            _prevChap = currentChapter;
        }
    }

    /// <summary>
    /// Choosing the same chapter again only reassigns the fields. Moving from 2 to 3 runs
    /// Deactivation(2) and Activation(3) on the ball.
    /// </summary>
    private void OnChapterSet(int i)
    {
        if (i != _prevChap && _prevChap > 0)
        {
            RotatingBall.StartCoroutine(Deactivation(_prevChap));
        }

        if (_prevChap != i)
        {
            RotatingBall.StartCoroutine(Activation(i));
        }
        _prevChap = i;
        currentChapter = i;
    }

    /// <summary>
    /// Chapter c owns ImagesToSaturate[c - 1] and the TransformsToIncrease entries at (c - 1) * 2
    /// and (c - 1) * 2 + 1, so c = 3 uses image 2 and transforms 4 and 5. Over 0.2 seconds of
    /// Time.deltaTime, brightness moves from Brightness back to 1 and scale from IncreaseOn times
    /// the initial scale back to the initial scale; Lerp clamps t / 0.2 to 1 on the last step.
    /// </summary>
    private System.Collections.IEnumerator Deactivation(int c)
    {
        Debug.Log(c);
        var t = 0f;
        while (t < 0.2f)
        {
            yield return new WaitForEndOfFrame();
            t += Time.deltaTime;
            GamepadObjects[0].ImagesToSaturate[c-1].material.SetFloat("_Brightness", Mathf.Lerp(GamepadObjects[0].Brightness,1f, t / 0.2f));
            for (int i = 0; i < 2; i++)
            {
                GamepadObjects[0].TransformsToIncrease[(c - 1) * 2 + i].localScale = new Vector3(Mathf.Lerp(GamepadObjects[0]._initialTransformsScale[(c - 1) * 2 + i].x * GamepadObjects[0].IncreaseOn, GamepadObjects[0]._initialTransformsScale[(c - 1) * 2 + i].x, t / 0.2f), Mathf.Lerp(GamepadObjects[0]._initialTransformsScale[(c - 1) * 2 + i].y *GamepadObjects[0].IncreaseOn, GamepadObjects[0]._initialTransformsScale[(c - 1) * 2 + i].y, t / 0.2f), 1f);
            }
            yield return new WaitForEndOfFrame();
        }
    }
    
    /// <summary>
    /// Reverse of Deactivation: brightness goes from 1 to Brightness, and the same two transforms
    /// grow to IncreaseOn times their initial scale.
    /// </summary>
    private System.Collections.IEnumerator Activation(int c)
    {
        var t = 0f;
        while (t < 0.2f)
        {
            yield return new WaitForEndOfFrame();
            t += Time.deltaTime;
            GamepadObjects[0].ImagesToSaturate[c-1].material.SetFloat("_Brightness", Mathf.Lerp(1f,GamepadObjects[0].Brightness, t / 0.2f));
            for (int i = 0; i < 2; i++)
            {
                GamepadObjects[0].TransformsToIncrease[(c - 1) * 2 + i].localScale = new Vector3(Mathf.Lerp(GamepadObjects[0]._initialTransformsScale[(c - 1) * 2 + i].x, GamepadObjects[0]._initialTransformsScale[(c - 1) * 2 + i].x * GamepadObjects[0].IncreaseOn, t / 0.2f), Mathf.Lerp(GamepadObjects[0]._initialTransformsScale[(c - 1) * 2 + i].y, GamepadObjects[0]._initialTransformsScale[(c - 1) * 2 + i].y * GamepadObjects[0].IncreaseOn, t / 0.2f), 1f);
            }
            yield return new WaitForEndOfFrame();
        }
    }

    public override void OnForward()
    {
        // The rotate sound is started only once, guarded by _soundActive.
        if (!RotatingBall._soundActive)
        {
            RotatingBall._soundActive = true;
            RotatingBall.SoundEvent.Invoke("rotate", true);
            RotatingBall.SoundSpeedEvent.Invoke("rotate", 1f);
        }
        RotatingBall.isDrag = true;
        RotatingBall.StopCoroutine("BabyRightRound");
        _wasRotation = true;
        // Turns -1.5 degrees about Vector3.back around the ball's own position on each call;
        // OnBackward turns +1.5.
        RotatingBall.rectTransform.RotateAround(RotatingBall.rectTransform.position, Vector3.back, -1.5f);
    }

    public override void OnBackward()
    {
        if (!RotatingBall._soundActive)
        {
            RotatingBall._soundActive = true;
            RotatingBall.SoundEvent.Invoke("rotate", true);
            RotatingBall.SoundSpeedEvent.Invoke("rotate", 1f);
        }
        _wasRotation = true;
        RotatingBall.isDrag = true;
        RotatingBall.StopCoroutine("BabyRightRound");
        RotatingBall.rectTransform.RotateAround(RotatingBall.rectTransform.position, Vector3.back, 1.5f);
    }

    public override void Update()
    {
        // _wasRotation lasts one frame. The first Update with no rotation input after a rotating
        // frame marks the ball as dragged and, on the chapter screen, calls StartRightRoundAn.
        if (_wasRotation)
        {
            _wasRotationBefore = true;
        }
        else
        {
            if (_wasRotationBefore)
            {
                RotatingBall.isDrag = true;
                if (UIManager.Instance._currentState == MainMenuStates.Chapter)
                {
                    RotatingBall.StartRightRoundAn();
                }
            }
            _wasRotationBefore = false;
        }
        _wasRotation = false;
    }
    
    public override void OnUse()
    {
        UIManager.Instance.TryChapter(_prevChap);
    }
}
