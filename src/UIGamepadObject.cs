using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

[Serializable]
public class UIGamepadObject : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
	[DontSaveField]
	public Image[] ImagesToSaturate;

	[DontSaveField]
	public Transform[] TransformsToIncrease;

	[DontSaveField]
	public Vector3[] _initialTransformsScale;

	[DontSaveField]
	public float Brightness = 1.2f;

	[DontSaveField]
	public float IncreaseOn = 1.05f;

	[DontSaveField]
	private float switchSpeed = 0.15f;

	[DontSaveField]
	public UnityEvent ToDo;

	[DontSaveField]
	public int LeadsToRoadmap = -1;

	public UIGamepadObject RightObject;

	[DontSaveField]
	public UIGamepadObject LeftObject;

	[DontSaveField]
	public UIGamepadObject TopObject;

	[DontSaveField]
	public UIGamepadObject BottomObject;

	public bool mainMenuObject;

	public bool isButtonObject;

	public GALRORENPlatesSpriteController galroRenPlatesSpriteController;

	public int Index;

	[DontSaveField]
	public bool _isActive;

	[DontSaveField]
	public bool _inited;

	[DontSaveField]
	public bool ActivateOnInit = true;

	[DontSaveField]
	public bool NeedInactOnUse = true;

	[SerializeField]
	private bool dontChangeRoadmap;

	[SerializeField]
	private bool settingsObject;

	private void Start()
	{
		StartCoroutine(Init());
	}

	private void OnEnable()
	{
		// Cleared so the OnActive call in Init can run again after a re-enable; OnDisable restores
		// the visuals but leaves this flag alone.
		_isActive = false;
		StartCoroutine(Init());
	}

	private IEnumerator Init()
	{
		yield return new WaitForEndOfFrame();
		// Base scales are captured here and reused by both animations and by OnDisable as the
		// unhighlighted state.
		_initialTransformsScale = new Vector3[TransformsToIncrease.Length];
		for (int i = 0; i < TransformsToIncrease.Length; i++)
		{
			_initialTransformsScale[i] = TransformsToIncrease[i].localScale;
		}
		foreach (Image image in ImagesToSaturate)
		{
			// Each image gets its own material instance so changing _Brightness highlights only
			// this item, not every image sharing the shader; a later Init replaces the one before.
			if (_inited) Destroy(image.material);
			image.material = new Material(Shader.Find("Custom/UI-Saturated"));
		}
		if (ActivateOnInit && UIGamepadController.Instance.Roadmaps[UIGamepadController.Instance._currentRoadmap].CurrentSelect == Index)
		{
			OnActive();
		}
		else
		{
			// Called directly, not as a Unity message, to reset brightness to 1 and scales to the
			// recorded base for items that are not selected.
			OnDisable();
		}
		_inited = true;
	}

	public virtual void OnActive()
	{
		if (!_isActive && gameObject.activeInHierarchy)
		{
			_isActive = true;
			if (mainMenuObject)
			{
				galroRenPlatesSpriteController.SetPlateVariant(Index);
			}
			// Stopping by string only affects coroutines started by string, which is why both
			// animations are started by name.
			StopCoroutine("Deactivation");
			StartCoroutine("Activation");
		}
	}

	public virtual void OnDeactive()
	{
		if (_isActive && gameObject.activeInHierarchy)
		{
			_isActive = false;
			StopCoroutine("Activation");
			StartCoroutine("Deactivation");
		}
	}

	public void OnUse()
	{
		if (!gameObject.activeInHierarchy)
		{
			return;
		}
		ToDo.Invoke();
		if (isButtonObject)
		{
			gameObject.GetComponent<Image>().material.SetFloat("_Brightness", 1.4f);
			// Button objects get a fixed brightness of 1.4 and always switch to roadmap 12,
			// whatever LeadsToRoadmap holds.
			UIGamepadController.Instance.ChangeRoadmap(12);
		}
		else if (LeadsToRoadmap >= 0 && !dontChangeRoadmap)
		{
			// A negative LeadsToRoadmap (the default is -1) means using the item changes no
			// roadmap.
			UIGamepadController.Instance.ChangeRoadmap(LeadsToRoadmap);
			if (NeedInactOnUse)
			{
				OnDeactive();
			}
		}
	}

	private IEnumerator Activation()
	{
		if (!_inited)
		{
			// Materials and base scales only exist after the first Init, so the animation waits
			// for them.
			yield return new WaitUntil(() => _inited);
		}
		float t = 0f;
		// With switchSpeed 0.15 and 0.02 steps, t runs 0.02 to 0.16 over 8 steps. The last ratio,
		// about 1.07, is clamped by Mathf.Lerp, so the item ends at exactly Brightness and
		// IncreaseOn times the base scale.
		while (t < switchSpeed)
		{
			yield return new WaitForSecondsRealtime(0.02f);
			t += 0.02f;
			foreach (Image image in ImagesToSaturate)
			{
				image.material.SetFloat("_Brightness", Mathf.Lerp(1f, Brightness, t / switchSpeed));
			}
			for (int i = 0; i < TransformsToIncrease.Length; i++)
			{
				// The z scale is forced to 1 rather than taken from the recorded scale.
				TransformsToIncrease[i].localScale = new Vector3(Mathf.Lerp(_initialTransformsScale[i].x, _initialTransformsScale[i].x * IncreaseOn, t / switchSpeed), Mathf.Lerp(_initialTransformsScale[i].y, _initialTransformsScale[i].y * IncreaseOn, t / switchSpeed), 1f);
			}
		}
	}

	private void OnDisable()
	{
		// Null and length checks are needed because Unity can call this before Init has built the
		// materials or the base-scale array.
		if (ImagesToSaturate != null && ImagesToSaturate.Length != 0)
		{
			foreach (Image image in ImagesToSaturate)
			{
				if (image != null && image.material != null)
				{
					image.material.SetFloat("_Brightness", 1f);
				}
			}
		}
		if (TransformsToIncrease == null || TransformsToIncrease.Length == 0 || _initialTransformsScale == null || _initialTransformsScale.Length == 0)
		{
			return;
		}
		for (int j = 0; j < TransformsToIncrease.Length; j++)
		{
			if (TransformsToIncrease[j] != null && _initialTransformsScale.Length > j)
			{
				TransformsToIncrease[j].localScale = _initialTransformsScale[j];
			}
		}
	}

	private IEnumerator Deactivation()
	{
		float t = 0f;
		// Unlike Activation, each step is applied before the wait. It always starts from the full
		// highlight values, so a mid-way interruption snaps to full brightness and scale first.
		while (t < switchSpeed)
		{
			t += 0.02f;
			foreach (Image image in ImagesToSaturate)
			{
				image.material.SetFloat("_Brightness", Mathf.Lerp(Brightness, 1f, t / switchSpeed));
			}
			for (int i = 0; i < TransformsToIncrease.Length; i++)
			{
				TransformsToIncrease[i].localScale = new Vector3(Mathf.Lerp(_initialTransformsScale[i].x * IncreaseOn, _initialTransformsScale[i].x, t / switchSpeed), Mathf.Lerp(_initialTransformsScale[i].y * IncreaseOn, _initialTransformsScale[i].y, t / switchSpeed), 1f);
			}
			yield return new WaitForSecondsRealtime(0.02f);
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		// Mouse hover uses the same activation path as gamepad selection.
		OnActive();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		OnDeactive();
	}
}
