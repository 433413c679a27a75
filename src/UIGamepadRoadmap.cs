/*
 * Base gamepad navigation over a set of UIGamepadObject entries. Each entry links to neighbours in
 * four directions. A move deactivates the selected entry, switches CurrentSelect to the
 * neighbour's Index, activates it and records the unscaled time on UIGamepadController, so Index
 * must equal the neighbour's position in GamepadObjects. Moves are ignored while this object is
 * inactive or when no neighbour exists in that direction; subclasses override the virtual hooks.
 */
using UnityEngine;

[System.Serializable]
public class UIGamepadRoadmap : MonoBehaviour
{
    [DontSaveField]
    public int PreviousRoadmap = -1;
    [DontSaveField]
    public bool ProcessBack = true;
    [DontSaveField]
    public int CurrentSelect;
    [DontSaveField]
    public UIGamepadObject[] GamepadObjects;

    public virtual void OnForward()
    {
        if (!this.gameObject.activeInHierarchy)
            return;
        // Only the upper bound of CurrentSelect is checked.
        if (CurrentSelect < GamepadObjects.Length && GamepadObjects[CurrentSelect].RightObject != null)
        {
            UIGamepadController.Instance._timeSinceLastSwitch = Time.unscaledTime;
            GamepadObjects[CurrentSelect].OnDeactive();
            CurrentSelect = GamepadObjects[CurrentSelect].RightObject.Index;
            GamepadObjects[CurrentSelect].OnActive();
        }
    }

    public virtual void OnUp()
    {
        if (!this.gameObject.activeInHierarchy)
            return;
        if (CurrentSelect < GamepadObjects.Length && GamepadObjects[CurrentSelect].TopObject != null)
        {
            UIGamepadController.Instance._timeSinceLastSwitch = Time.unscaledTime;
            GamepadObjects[CurrentSelect].OnDeactive();
            CurrentSelect = GamepadObjects[CurrentSelect].TopObject.Index;
            GamepadObjects[CurrentSelect].OnActive();
        }
    }

    public virtual void OnDown()
    {
        if (!this.gameObject.activeInHierarchy)
            return;
        if (CurrentSelect < GamepadObjects.Length && GamepadObjects[CurrentSelect].BottomObject != null)
        {
            UIGamepadController.Instance._timeSinceLastSwitch = Time.unscaledTime;
            GamepadObjects[CurrentSelect].OnDeactive();
            CurrentSelect = GamepadObjects[CurrentSelect].BottomObject.Index;
            GamepadObjects[CurrentSelect].OnActive();
        }
    }

    public virtual void OnBackward()
    {
        if (!this.gameObject.activeInHierarchy)
            return;
        if (CurrentSelect < GamepadObjects.Length && GamepadObjects[CurrentSelect].LeftObject != null)
        {
            UIGamepadController.Instance._timeSinceLastSwitch = Time.unscaledTime;
            GamepadObjects[CurrentSelect].OnDeactive();
            CurrentSelect = GamepadObjects[CurrentSelect].LeftObject.Index;
            GamepadObjects[CurrentSelect].OnActive();
        }
    }

    public virtual void Start()
    {
        // Clears _isActive before OnActive so the starting entry is activated at start.
        GamepadObjects[CurrentSelect]._isActive = false;
        GamepadObjects[CurrentSelect].OnActive();
    }

    public virtual void Remove()
    {
        
    }

    public virtual void Update()
    {
        
    }

    public virtual void OnUse()
    {
        // Forwards to the selected entry.
        GamepadObjects[CurrentSelect].OnUse();
    }

    public virtual void Exit()
    { }
}
