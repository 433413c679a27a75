/*
 * Gamepad roadmap for graphics quality. Left and right step the quality down or up, and each step
 * restarts the controller's 0.2 second gate. Start calls GetStartQualitySettings. OnUse returns to
 * roadmap 3, or 6 under secondSettings, and raises settingsWasChanged. Exit disables the buttons
 * and calls SetStartQualityIndex, the counterpart of the value read in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGamepadButtonGraphicsRoadmap : UIGamepadRoadmap
{
	public Button button;

	public GALRORENGraphicsSettingController graphicsController;

	public override void OnBackward()
	{
		UIGamepadController.Instance._timeSinceLastSwitch = Time.unscaledTime;
		graphicsController.PreviousGraphicsQuality();
	}

	public override void OnForward()
	{
		UIGamepadController.Instance._timeSinceLastSwitch = Time.unscaledTime;
		graphicsController.NextGraphicsQuality();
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
		graphicsController.GetStartQualitySettings();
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
		graphicsController.SetStartQualityIndex();
	}
}
