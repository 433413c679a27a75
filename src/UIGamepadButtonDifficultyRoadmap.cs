/*
 * Gamepad roadmap for the difficulty row. Left and right step the dropdown's difficulty down or
 * up, and each step stamps the controller's switch time so the 0.2 second repeat gate restarts.
 * Submit calls SetPrev and disables the helper's buttons before leaving the row.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGamepadButtonDifficultyRoadmap : UIGamepadRoadmap
{
	public Button button;

	public Transform ToIncrease;

	public DifficultyDropdown difficultyDropDown;

	public override void OnBackward()
	{
		UIGamepadController.Instance._timeSinceLastSwitch = Time.unscaledTime;
		difficultyDropDown.PreviousDifficultyLevel();
	}

	public override void OnForward()
	{
		UIGamepadController.Instance._timeSinceLastSwitch = Time.unscaledTime;
		difficultyDropDown.NextDifficultyLevel();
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
	}

	public override void OnUse()
	{
		difficultyDropDown.SetPrev();
		button.gameObject.GetComponent<GALRORENButtonHelper>().DisableButtons();
		UIGamepadController.Instance.ChangeRoadmap(3);
		// ChangeRoadmap(3) has already removed this roadmap and started 3, so this second call
		// removes 3 and starts 6.
		if (UIGamepadController.Instance.secondSettings)
		{
			UIGamepadController.Instance.ChangeRoadmap(6);
		}
	}
}
