/*
 * Shows or hides a set of arrow objects and sets the main menu state to match; the arrows start
 * hidden.
 */
using Assets.Scripts.Enums;



using UnityEngine;


public class GALRORENButtonHelper : MonoBehaviour
{
    public GameObject[] arrows;

    void Start()
    {
        DisableButtons();
    }

    public void EnableButtons()
    {
        // Showing the arrows sets the state to SettingsButton.
        UIManager.Instance._currentState = MainMenuStates.SettingsButton;

        foreach (GameObject arrow in arrows)
        {
            arrow.SetActive(true);
        }
    }

    public void DisableButtons()
    {
        foreach (GameObject arrow in arrows)
        {
            arrow.SetActive(false);
        }

        // FirstMenu is the default after hiding, and the gamepad controller's secondSettings flag
        // overrides it with Settings.
        UIManager.Instance._currentState = MainMenuStates.FirstMenu;

        if (UIGamepadController.Instance.secondSettings)
        {
            UIManager.Instance._currentState = MainMenuStates.Settings;
        }
    }
}
