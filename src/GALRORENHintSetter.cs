/*
 * Switches a UI hint between keyboard and joystick versions of its sprite, anchored position and
 * size when the PC controller raises the matching event. The first child is shown only for
 * keyboard. Handlers are attached only while the component is enabled.
 */
using GALROREN.Controllers;

using GALROREN.GamePlay;

using UnityEngine;


public class GALRORENHintSetter : MonoBehaviour
{
    public UnityEngine.Sprite keyboardSprite;

    public UnityEngine.Sprite joystickSprite;

    public Vector3 keyboardHintPosition;

    public Vector3 joystickHintPosition;

    public Vector2 keyboardSizeDelta;

    public Vector2 joystickSizeDelta;

    private GameObject hintChild;

    private GALRORENControllerPC galrorenControllerPC;

    private RectTransform hintRectTransform;

    private UnityEngine.UI.Image hintImage;

    void Start()
    {
        // These references are cached in Start, so the handlers depend on Start having run before
        // the first controller event.
        hintRectTransform = gameObject.GetComponent<RectTransform>();
        hintImage = gameObject.GetComponent<UnityEngine.UI.Image>();
        // A first child is required; it is the part shown for keyboard and hidden for joystick.
        hintChild = gameObject.transform.GetChild(0).gameObject;
    }

    private void OnEnable()
    {
        GALRORENGamePlayUtility.GetObject(ref galrorenControllerPC);
        galrorenControllerPC.controllerJoystick += SetJoystickHints;
        galrorenControllerPC.controllerKeyboard += SetKeyboardHints;
    }

    private void OnDisable()
    {
        galrorenControllerPC.controllerJoystick -= SetJoystickHints;
        galrorenControllerPC.controllerKeyboard -= SetKeyboardHints;
    }

    private void SetKeyboardHints()
    {
        // Only x and y of the stored Vector3 are used; z is ignored.
        hintRectTransform.anchoredPosition = new Vector2(keyboardHintPosition.x, keyboardHintPosition.y);
        hintRectTransform.sizeDelta = keyboardSizeDelta;
        hintImage.sprite = keyboardSprite;
        hintChild.SetActive(true);
    }

    private void SetJoystickHints()
    {
        // Same fields as the keyboard case, with the joystick values and the child hidden.
        hintRectTransform.anchoredPosition = new Vector2(joystickHintPosition.x, joystickHintPosition.y);
        hintRectTransform.sizeDelta = joystickSizeDelta;
        hintImage.sprite = joystickSprite;
        hintChild.SetActive(false);
    }
}
