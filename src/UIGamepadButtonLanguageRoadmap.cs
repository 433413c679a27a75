/*
 * Gamepad roadmap for the language row. Left and right step through languages, and each step
 * restarts the controller's 0.2 second gate. Start calls SetPreviousLangauge on entry. OnUse calls
 * SetCurrentLanguage first, then disables the helper's buttons and returns to roadmap 3, or 6 when
 * secondSettings is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGamepadButtonLanguageRoadmap : UIGamepadRoadmap
{
	public Button button;

	public Transform ToIncrease;

	public GALRORENLanguageController galrorenLanguageController;

	public override void OnBackward()
	{
		UIGamepadController.Instance._timeSinceLastSwitch = Time.unscaledTime;
		galrorenLanguageController.PreviousLanguage();
	}

	public override void OnForward()
	{
		UIGamepadController.Instance._timeSinceLastSwitch = Time.unscaledTime;
		galrorenLanguageController.NextLanguage();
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
		galrorenLanguageController.SetPreviousLangauge();
	}

	public override void OnUse()
	{
		galrorenLanguageController.SetCurrentLanguage();
		button.gameObject.GetComponent<GALRORENButtonHelper>().DisableButtons();
		UIGamepadController.Instance.ChangeRoadmap(3);
		if (UIGamepadController.Instance.secondSettings)
		{
			UIGamepadController.Instance.ChangeRoadmap(6);
		}
	}
}
