/*
 * Gamepad roadmap for the fullscreen row. Left and right both call the same ChangeFullScreenMode,
 * so either direction toggles, and each press restarts the controller's 0.2 second gate. Start
 * calls GetStartFullScreen. OnUse returns to roadmap 3, or 6 when secondSettings is set, and then
 * raises settingsWasChanged. Exit disables the buttons and calls SetStartFullScreen instead of
 * raising the event.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGamepadButtonFullscreenRoadmap : UIGamepadRoadmap
{
	public Button button;

	public GALRORENGraphicsSettingController graphicsController;

	public override void OnBackward()
	{
		UIGamepadController.Instance._timeSinceLastSwitch = Time.unscaledTime;
		graphicsController.ChangeFullScreenMode();
	}

	public override void OnForward()
	{
		UIGamepadController.Instance._timeSinceLastSwitch = Time.unscaledTime;
		graphicsController.ChangeFullScreenMode();
	}

	public override void OnUp()
	{
	}

	public override void OnDown()
	{
	}

	public override void Remove()
	{
	}

	public override void Start()
	{
		button.gameObject.GetComponent<Image>().material.SetFloat("_Brightness", 1.4f);
		graphicsController.GetStartFullScreen();
	}

	public override void OnUse()
	{
		button.gameObject.GetComponent<GALRORENButtonHelper>().DisableButtons();
		UIGamepadController.Instance.ChangeRoadmap(3);
		if (UIGamepadController.Instance.secondSettings)
		{
			UIGamepadController.Instance.ChangeRoadmap(6);
		}
		graphicsController.settingsWasChanged.Invoke();
	}

	public override void Exit()
	{
		button.gameObject.GetComponent<GALRORENButtonHelper>().DisableButtons();
		graphicsController.SetStartFullScreen();
	}
}
