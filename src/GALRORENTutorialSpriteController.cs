/*
 * Shows either the joystick or the keyboard tutorial hint object and hides the other, following
 * the PC controller's current scheme at start and its switch events while enabled.
 */
using GALROREN.Controllers;

using GALROREN.GamePlay;

using UnityEngine;

using Rewired;

using GALROREN.Singleton;


public class GALRORENTutorialSpriteController : MonoBehaviour
{
    public GameObject joystickHint;

    public GameObject keyboardHint;

    private GALRORENControllerPC galrorenControllerPC;

    private void Start()
    {

        GALRORENGamePlayUtility.GetObject(ref galrorenControllerPC);

        // Keyboard is the default, and joystick replaces it only when the current scheme is
        // Joystick.
        SetKeyboardHints();

        if (galrorenControllerPC._currentController == GALRORENControlSchemeType.Joystick)
        {
            SetJoystickHints();
        }
    }

    private void OnEnable()
    {
        GALRORENGamePlayUtility.GetObject(ref galrorenControllerPC);
        // Handlers attached here are removed in OnDisable, so a disabled object does not react to
        // scheme switches.
        galrorenControllerPC.controllerJoystick += SetJoystickHints;
        galrorenControllerPC.controllerKeyboard += SetKeyboardHints;
    }

    private void OnDisable()
    {
        galrorenControllerPC.controllerJoystick -= SetJoystickHints;
        galrorenControllerPC.controllerKeyboard -= SetKeyboardHints;
    }

    /// <summary>
    /// Each setter hides one object before showing the other, so only one hint stays active.
    /// </summary>
    private void SetJoystickHints()
    {
        keyboardHint.SetActive(false);
        joystickHint.SetActive(true);
    }

    private void SetKeyboardHints()
    {
        joystickHint.SetActive(false);
        keyboardHint.SetActive(true);
    }

}
