/*
 * Highlights a UI button while the event system has it selected or the pointer is over it. Each
 * listed image gets its own shader material, and its _Brightness is eased toward Brightness.
 * Listed transforms are scaled toward IncreaseOn times their original size, over switchSpeed
 * seconds of real time. Update polls the selection each frame, and pointer events start the same
 * Activation or Deactivation coroutines. Init runs after the first frame ends, captures the
 * original scales and creates the materials, and OnDisable restores those values. A start-active
 * button also takes the selection back when the PC controller switches to joystick.
 */
using System.Collections;

using GALROREN.Controllers;

using GALROREN.GamePlay;

using UnityEngine;

using UnityEngine.EventSystems;

using UnityEngine.UI;


public class GALRORENButtonController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public bool isActive;

    public bool activeOnStart;

    public float switchSpeed;

    public float Brightness = 1.2f;

    public float IncreaseOn = 1.05f;

    public Image[] ImagesToSaturate;

    public Transform[] TransformsToIncrease;

    /// <summary>
    /// Filled by Init, index for index with TransformsToIncrease. The scale coroutines and
    /// OnDisable read it as the unhighlighted size.
    /// </summary>
    public Vector3[] _initialTransformsScale;

    public bool _inited;

    /// <summary>
    /// Set when a joystick event has selected this button, and cleared by every keyboard event.
    /// This limits reselection to once per switch to joystick.
    /// </summary>
    private bool setOneTime;

    private GALRORENControllerPC galrorenControllerPC;

    private void Start()
    {
        if (activeOnStart)
        {
            // Selecting here, before Init, lets Init check after the frame whether this button
            // still holds the selection.
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        StartCoroutine(Init());
    }

    IEnumerator Init()
    {
        yield return new WaitForEndOfFrame();
        _initialTransformsScale = new Vector3[TransformsToIncrease.Length];

        for (int i = 0; i < TransformsToIncrease.Length; i++)
        {
            _initialTransformsScale[i] = TransformsToIncrease[i].localScale;
        }

        foreach (Image image in ImagesToSaturate)
        {
            // Each image gets a new material instance, so setting _Brightness on one image leaves
            // other images unchanged.
            image.material = new Material(Shader.Find("Custom/UI-Saturated"));
        }

        // A start-active button that kept the selection is highlighted at once; any other button
        // is reset to its unhighlighted values.
        if (activeOnStart && EventSystem.current.currentSelectedGameObject == gameObject)
        {
            OnActive();
        }
        else
        {
            // The reset also unsubscribes the input-device handlers, so they are subscribed again.
            OnDisable();
            galrorenControllerPC.controllerJoystick += SetJoystickHints;
            galrorenControllerPC.controllerKeyboard += SetKeyboardHints;
        }

        _inited = true;
    }

    private void Update()
    {
        // isActive flips only on a change of selection, so each change starts one animation
        // instead of one per frame.
        if (!isActive && EventSystem.current.currentSelectedGameObject == gameObject)
        {
            isActive = true;
            OnActive();
        }
        else if (isActive && EventSystem.current.currentSelectedGameObject != gameObject)
        {
            isActive = false;
            OnDeactive();
        }
    }

    public void OnActive()
    {
        // Both coroutines are started by name because StopCoroutine with a string only stops
        // coroutines that were started by name.
        StopCoroutine("Deactivation");
        StartCoroutine("Activation");
    }

    public void OnDeactive()
    {
        StopCoroutine("Activation"); StartCoroutine("Deactivation");
    }

    /// <summary>
    /// Steps in fixed 0.02 s of unscaled time, so it runs even when timeScale is 0. For example,
    /// switchSpeed 0.2 gives about 10 steps, with the ratio running 0.1, 0.2 … 1.0. Every step
    /// interpolates from the original values. Mathf.Lerp clamps, so a last t slightly past
    /// switchSpeed still ends exactly at the target. Z scale is forced to 1.
    /// </summary>
    IEnumerator Activation()
    {
        float t = 0;

        while (t < switchSpeed)
        {
            yield return new WaitForSecondsRealtime(0.02f);
            t += 0.02f;

            foreach (Image image in ImagesToSaturate)
            {
                image.material.SetFloat("_Brightness", Mathf.Lerp(1, Brightness, t / switchSpeed));
            }

            for (int i = 0; i < TransformsToIncrease.Length; i++)
            {
                TransformsToIncrease[i].localScale = new Vector3(
                    Mathf.Lerp(_initialTransformsScale[i].x, _initialTransformsScale[i].x * IncreaseOn, t / switchSpeed), 
                    Mathf.Lerp(_initialTransformsScale[i].y, _initialTransformsScale[i].y * IncreaseOn, t / switchSpeed), 
                    1
                );
            }
        }
    }

    /// <summary>
    /// Unlike Activation, this applies a step before waiting, so the first change shows
    /// immediately. For example, with Brightness 1.2, halfway through gives 1.1.
    /// </summary>
    IEnumerator Deactivation()
    {
        float t = 0;

        while (t < switchSpeed)
        {
            t += 0.02f;

            foreach (Image image in ImagesToSaturate)
            {
                image.material.SetFloat("_Brightness", Mathf.Lerp(Brightness, 1f, t / switchSpeed));
            }

            for (int i = 0; i < TransformsToIncrease.Length; i++)
            {
                TransformsToIncrease[i].localScale = new Vector3(
                   Mathf.Lerp(_initialTransformsScale[i].x * IncreaseOn, _initialTransformsScale[i].x, t / switchSpeed),
                    Mathf.Lerp(_initialTransformsScale[i].y * IncreaseOn, _initialTransformsScale[i].y, t / switchSpeed),
                    1);
            }

            yield return new WaitForSecondsRealtime(0.02f);
        }
    }

    /// <summary>
    /// The null and length checks let this run before Init has filled the arrays, as it does when
    /// Init itself calls it. They also cover a scale array shorter than the transform array.
    /// </summary>
    private void OnDisable()
    {
        if(ImagesToSaturate != null && ImagesToSaturate.Length > 0)
        {
            foreach (var it in ImagesToSaturate)
            {
                if(it != null && it.material != null )
                {
                    it.material.SetFloat("_Brightness", 1f);
                }
            }
        }

        if (TransformsToIncrease != null && TransformsToIncrease.Length > 0 && _initialTransformsScale != null && _initialTransformsScale.Length > 0)
        {
            for (int i = 0; i < TransformsToIncrease.Length; i++)
            {
                if (TransformsToIncrease[i] != null && _initialTransformsScale.Length > i)
                {
                    TransformsToIncrease[i].localScale = _initialTransformsScale[i];
                }
            }
        }

        // Removes the handlers that OnEnable added; Init adds them again after its reset call.
        galrorenControllerPC.controllerJoystick -= SetJoystickHints;
        galrorenControllerPC.controllerKeyboard -= SetKeyboardHints;
    }

    public void OnPointerEnter(PointerEventData eventData) => OnActive();

    public void OnPointerExit(PointerEventData eventData)
    {
        // The selected button keeps its highlight.
        if (EventSystem.current.currentSelectedGameObject != gameObject) OnDeactive();
    }

    private void OnEnable()
    {
        // GALRORENGamePlayUtility.GetObject fills the controller reference by ref before the
        // handlers are attached.
        GALRORENGamePlayUtility.GetObject(ref galrorenControllerPC);
        galrorenControllerPC.controllerJoystick += SetJoystickHints;
        galrorenControllerPC.controllerKeyboard += SetKeyboardHints;
    }

    private void SetKeyboardHints()
    {
        setOneTime = false;
    }

    private void SetJoystickHints()
    {
        // Only start-active buttons take the selection, and only once until a keyboard event
        // clears setOneTime.
        if (activeOnStart && !setOneTime)
        {
            setOneTime = true;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }
}
