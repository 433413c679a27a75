/*
 * Routes gamepad and keyboard UI input to one roadmap from Roadmaps, selected by _currentRoadmap,
 * through the single Instance kept by Start. Each frame, SwitchInput checks Submit, then Cancel,
 * then the Settings button, then the directional axes. It returns after the first action it takes.
 * Actions are gated to one per 0.2 seconds of unscaled time, measured from _timeSinceLastSwitch,
 * which both this class and the roadmaps stamp. Directional moves either repeat under that gate
 * alone, in settings, pause, chapter and level screens, or fire once per push until the stick is
 * released or delayAfterOneShot passes.
 */
using Assets.Scripts.Enums;
using CnControls;
using System;
using System.Collections;
using UnityEngine;

public class UIGamepadController : MonoBehaviour
{
	public static UIGamepadController Instance;

	private float lockTimer = 1f;

	private float axisTimer = 1f;

	/// <summary>
	/// Indexed by _currentRoadmap; every index switched to, up to 8 in the checks below, must exist
	/// here.
	/// </summary>
	[DontSaveField]
	public UIGamepadRoadmap[] Roadmaps;

	[DontSaveField]
	public int _currentRoadmap;

	/// <summary>
	/// Holds a timestamp in unscaled seconds, not a duration; an action is accepted only when more
	/// than 0.2 s have passed since it.
	/// </summary>
	[DontSaveField]
	public float _timeSinceLastSwitch;

	/// <summary>
	/// Set when Settings pauses a running level and cleared on resume; while set, Cancel closes
	/// settings instead of going back.
	/// </summary>
	[DontSaveField]
	public bool IsOnSettings;

	[DontSaveField]
	public bool IsOnSlider;

	/// <summary>
	/// While set, Cancel goes back and clears it, and Settings and all axis handling are skipped.
	/// </summary>
	[DontSaveField]
	public bool IsOnAbout;

	/// <summary>
	/// In a level (UIController present), this flag or IsOnWin makes Submit do nothing.
	/// </summary>
	[DontSaveField]
	public bool IsOnLose;

	[DontSaveField]
	public bool IsOnWin;

	/// <summary>
	/// Read by the settings rows' OnUse to leave through roadmap 6 rather than stopping at 3.
	/// </summary>
	public bool secondSettings;

	/// <summary>
	/// When set, the axes only release latches and advance timers; no roadmap method is called.
	/// </summary>
	public bool lockInput;

	public bool lockSettingsInput;

	/// <summary>
	/// One-shot latch per axis, set by a move in the default branch and cleared by release or by
	/// its timer.
	/// </summary>
	private bool menuLockInputHorizontal;

	private bool menuLockInputVertical;

	private bool startHorizontalTimer;

	private bool startVerticalTimer;

	private float horizontalLockTimer;

	private float verticalLockTimer;

	/// <summary>
	/// Latch timeout counted with Time.deltaTime, so it does not advance while Time.timeScale is 0.
	/// </summary>
	[SerializeField]
	private float delayAfterOneShot;

	/// <summary>
	/// The first instance wins and later copies destroy themselves; nothing here keeps it across
	/// scene loads.
	/// </summary>
	private void Start()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			UnityEngine.Object.Destroy(gameObject);
			return;
		}
		StartCoroutine(Init());
	}

	/// <summary>
	/// After two end-of-frame waits, highlights the selected object of the current roadmap;
	/// Roadmaps and its CurrentSelect must be valid by then.
	/// </summary>
	private IEnumerator Init()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		Roadmaps[_currentRoadmap].GamepadObjects[Roadmaps[_currentRoadmap].CurrentSelect].OnActive();
	}

	/// <summary>
	/// Remove runs on the outgoing roadmap before the index changes, then Start runs on the new
	/// one; passing the current index removes and restarts it.
	/// </summary>
	public void ChangeRoadmap(int i)
	{
		Roadmaps[_currentRoadmap].Remove();
		_currentRoadmap = i;
		Roadmaps[i].Start();
	}

	public void Update()
	{
		SwitchInput();
	}

	/// <summary>
	/// Each accepted press returns, so at most one action fires per frame, and branch order sets
	/// priority.
	/// </summary>
	private void SwitchInput()
	{
		// In a level, Submit acts only on the pause screen with no win or lose flag; in menus it
		// reaches the roadmap whenever the gate allows.
		if (CnInputManager.GetButtonDown("Submit") && Time.unscaledTime - _timeSinceLastSwitch > 0.2f)
		{
			if (UIController.Instance != null)
			{
				if (IsOnLose)
				{
					return;
				}
				if (IsOnWin)
				{
					return;
				}
				if (!UIController.Instance.PauseScreen.activeSelf)
				{
					return;
				}
			}
			_timeSinceLastSwitch = Time.unscaledTime;
			Roadmaps[_currentRoadmap].OnUse();
			return;
		}
		else if (CnInputManager.GetButtonDown("Cancel"))
		{
			// Cancel is skipped while Escape is held. Its priority is About, then Settings, then
			// the roadmap's own ProcessBack flag.
			if (UIManager.Instance != null && !Input.GetKey(KeyCode.Escape) && Time.unscaledTime - _timeSinceLastSwitch > 0.2f)
			{
				_timeSinceLastSwitch = Time.unscaledTime;
				if (IsOnAbout)
				{
					UIManager.Instance.ProcessBack();
					IsOnAbout = false;
				}
				else if (IsOnSettings)
				{
					UIManager.Instance.CloseSettings();
				}
				else if (Roadmaps[_currentRoadmap].ProcessBack && UIManager.Instance != null)
				{
					UIManager.Instance.ProcessBack();
				}
				return;
			}
			else if (UIController.Instance != null)
			{
				return;
			}
		}
		if (IsOnAbout)
		{
			return;
		}
		// Limited to roadmaps 0 to 8. In menus, Settings opens settings unless the first menu is
		// showing. In a level, it pauses into settings, or resumes when already paused on roadmap
		// 0. Neither happens during the countdown or the death screen.
		if (!lockSettingsInput && CnInputManager.GetButtonDown("Settings") && _currentRoadmap <= 8)
		{
			if (UIManager.Instance != null && !UIManager.Instance.FirstMenu.activeSelf)
			{
				UIManager.Instance.OpenSettings();
			}
			if (UIController.Instance != null)
			{
				if (UIController.Instance.Countdown.activeSelf)
				{
					return;
				}
				if (UIController.Instance._deathScreen.activeSelf)
				{
					return;
				}
				if (!UIController.Instance.PauseScreen.activeSelf)
				{
					IsOnSettings = true;
					UIController.Instance.Pause();
				}
				else if (_currentRoadmap == 0)
				{
					IsOnSettings = false;
					UIController.Instance.ResumeButtonClick();
				}
				return;
			}
		}
		if (lockInput)
		{
			// A reading strictly between 0 and ±0.1 counts as a release; exactly 0 does not, so a
			// stick that snaps straight to 0 is released only by the timer.
			if (CnInputManager.GetAxis("UIHorizontal") < 0.1f && CnInputManager.GetAxis("UIHorizontal") > 0f)
			{
				menuLockInputHorizontal = false;
				startHorizontalTimer = false;
				horizontalLockTimer = 0f;
			}
			if (CnInputManager.GetAxis("UIHorizontal") < 0f && CnInputManager.GetAxis("UIHorizontal") > -0.1f)
			{
				menuLockInputHorizontal = false;
				startHorizontalTimer = false;
				horizontalLockTimer = 0f;
			}
			if (CnInputManager.GetAxis("UIVertical") < 0.1f && CnInputManager.GetAxis("UIVertical") > 0f)
			{
				menuLockInputVertical = false;
				startVerticalTimer = false;
				verticalLockTimer = 0f;
			}
			if (CnInputManager.GetAxis("UIVertical") < 0f && CnInputManager.GetAxis("UIVertical") > -0.1f)
			{
				menuLockInputVertical = false;
				startVerticalTimer = false;
				verticalLockTimer = 0f;
			}
			if (startHorizontalTimer)
			{
				horizontalLockTimer += Time.deltaTime;
				if (horizontalLockTimer > delayAfterOneShot)
				{
					menuLockInputHorizontal = false;
					startHorizontalTimer = false;
				}
			}
			if (startVerticalTimer)
			{
				verticalLockTimer += Time.deltaTime;
				if (verticalLockTimer > delayAfterOneShot)
				{
					menuLockInputVertical = false;
					startVerticalTimer = false;
				}
			}
			return;
		}
		// Roadmaps 7–8 in main-menu settings, 4–5 in first-menu settings and 3–4 on the in-game
		// pause screen repeat moves on every frame the 0.2 s gate passes. Right, up, left and down
		// are tried in that order, so only one fires. Without an accepted move, the roadmap's own
		// Update runs.
		if ((UIManager.Instance._currentState == MainMenuStates.SettingsButton && (_currentRoadmap == 7 || _currentRoadmap == 8)) || (UIManager.Instance.firstMenuSettings && (_currentRoadmap == 4 || _currentRoadmap == 5)) || (UIController.Instance != null && UIController.Instance._currentState == InGameMenuStates.Pause && (_currentRoadmap == 3 || _currentRoadmap == 4)))
		{
			if (CnInputManager.GetAxis("UIHorizontal") > 0.1f && Time.unscaledTime - _timeSinceLastSwitch > 0.2f)
			{
				Roadmaps[_currentRoadmap].OnForward();
				return;
			}
			else if (CnInputManager.GetAxis("UIVertical") > 0.1f && Time.unscaledTime - _timeSinceLastSwitch > 0.2f)
			{
				Roadmaps[_currentRoadmap].OnUp();
				return;
			}
			else if (CnInputManager.GetAxis("UIHorizontal") < -0.1f && Time.unscaledTime - _timeSinceLastSwitch > 0.2f)
			{
				Roadmaps[_currentRoadmap].OnBackward();
				return;
			}
			else if (CnInputManager.GetAxis("UIVertical") < -0.1f && Time.unscaledTime - _timeSinceLastSwitch > 0.2f)
			{
				Roadmaps[_currentRoadmap].OnDown();
				return;
			}
			else
			{
				Roadmaps[_currentRoadmap].Update();
			}
		}
		else if (UIManager.Instance._currentState == MainMenuStates.Chapter || (UIManager.Instance._currentState == MainMenuStates.Level && (_currentRoadmap == 3 || _currentRoadmap == 4)))
		{
			if (CnInputManager.GetAxis("UIHorizontal") > 0.1f && Time.unscaledTime - _timeSinceLastSwitch > 0.2f)
			{
				Roadmaps[_currentRoadmap].OnForward();
				return;
			}
			else if (CnInputManager.GetAxis("UIVertical") > 0.1f && Time.unscaledTime - _timeSinceLastSwitch > 0.2f)
			{
				Roadmaps[_currentRoadmap].OnUp();
				return;
			}
			else if (CnInputManager.GetAxis("UIHorizontal") < -0.1f && Time.unscaledTime - _timeSinceLastSwitch > 0.2f)
			{
				Roadmaps[_currentRoadmap].OnBackward();
				return;
			}
			else if (CnInputManager.GetAxis("UIVertical") < -0.1f && Time.unscaledTime - _timeSinceLastSwitch > 0.2f)
			{
				Roadmaps[_currentRoadmap].OnDown();
				return;
			}
			else
			{
				Roadmaps[_currentRoadmap].Update();
			}
		}
		else
		{
			// Every other screen moves once per push on each axis. Vertical checks down before up,
			// unlike the branches above.
			if (!menuLockInputHorizontal)
			{
				if (CnInputManager.GetAxis("UIHorizontal") > 0.1f && Time.unscaledTime - _timeSinceLastSwitch > 0.2f)
				{
					Roadmaps[_currentRoadmap].OnForward();
					menuLockInputHorizontal = true;
					startHorizontalTimer = true;
					return;
				}
				else if (CnInputManager.GetAxis("UIHorizontal") < -0.1f && Time.unscaledTime - _timeSinceLastSwitch > 0.2f)
				{
					Roadmaps[_currentRoadmap].OnBackward();
					menuLockInputHorizontal = true;
					startHorizontalTimer = true;
					return;
				}
			}
			if (!menuLockInputVertical)
			{
				if (CnInputManager.GetAxis("UIVertical") < -0.1f && Time.unscaledTime - _timeSinceLastSwitch > 0.2f)
				{
					Roadmaps[_currentRoadmap].OnDown();
					menuLockInputVertical = true;
					startVerticalTimer = true;
					return;
				}
				else if (CnInputManager.GetAxis("UIVertical") > 0.1f && Time.unscaledTime - _timeSinceLastSwitch > 0.2f)
				{
					Roadmaps[_currentRoadmap].OnUp();
					menuLockInputVertical = true;
					startVerticalTimer = true;
					return;
				}
			}
			// Reached when no move fired, including while a latch blocks input.
			Roadmaps[_currentRoadmap].Update();
		}
		// Release and timer steps also run after the repeating branches. horizontalLockTimer is
		// zeroed only in the release band, not when it expires. After one expiry, a held stick
		// re-latches with the timer already past delayAfterOneShot and unlocks again on the next
		// frame. For example, with delay 0.3 the second move comes after 0.3 s, and later moves
		// come as fast as the 0.2 s gate allows.
		if (CnInputManager.GetAxis("UIHorizontal") < 0.1f && CnInputManager.GetAxis("UIHorizontal") > 0f)
		{
			menuLockInputHorizontal = false;
			startHorizontalTimer = false;
			horizontalLockTimer = 0f;
		}
		if (CnInputManager.GetAxis("UIHorizontal") < 0f && CnInputManager.GetAxis("UIHorizontal") > -0.1f)
		{
			menuLockInputHorizontal = false;
			startHorizontalTimer = false;
			horizontalLockTimer = 0f;
		}
		if (CnInputManager.GetAxis("UIVertical") < 0.1f && CnInputManager.GetAxis("UIVertical") > 0f)
		{
			menuLockInputVertical = false;
			startVerticalTimer = false;
			verticalLockTimer = 0f;
		}
		if (CnInputManager.GetAxis("UIVertical") < 0f && CnInputManager.GetAxis("UIVertical") > -0.1f)
		{
			menuLockInputVertical = false;
			startVerticalTimer = false;
			verticalLockTimer = 0f;
		}
		if (startHorizontalTimer)
		{
			horizontalLockTimer += Time.deltaTime;
			if (horizontalLockTimer > delayAfterOneShot)
			{
				menuLockInputHorizontal = false;
				startHorizontalTimer = false;
			}
		}
		// The vertical latch follows the same rule with verticalLockTimer.
		if (startVerticalTimer)
		{
			verticalLockTimer += Time.deltaTime;
			if (verticalLockTimer > delayAfterOneShot)
			{
				menuLockInputVertical = false;
				startVerticalTimer = false;
			}
		}
	}
}
