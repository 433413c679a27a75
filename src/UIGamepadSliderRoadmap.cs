/*
 * Handles a single slider: left and right move Slider.value by unscaled frame time per call, so
 * holding a direction shifts it about one unit per second whatever the time scale. Start saves the
 * old brightness and sets every image to 1.4. OnUse keeps the new value and returns to
 * PreviousRoadmap, while Exit restores the starting value and brightness.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGamepadSliderRoadmap : UIGamepadRoadmap
{
    public Slider Slider;
    public Transform ToIncrease;
    public float startValue;
    public bool onLevelSlider=false;
    private float _prevBr;

    public override void OnBackward()
    {
        Slider.value -= Time.unscaledDeltaTime;
    }

    public override void OnForward()
    {
        Slider.value += Time.unscaledDeltaTime;
    }

    public override void OnUp()
    {
        
    }

    public override void OnDown()
    {
    }

    public override void Remove()
    {
        foreach (var img in GamepadObjects[0].ImagesToSaturate)
        {
            img.material.SetFloat("_Brightness", _prevBr);
        }
    }

    public override void Start()
    {
        // Until GamepadObjects[0] is initialised, _prevBr and startValue keep their earlier
        // values.
        if (!GamepadObjects[0]._inited)
            return;
        _prevBr = GamepadObjects[0].ImagesToSaturate[0].material.GetFloat("_Brightness");
        foreach (var img in GamepadObjects[0].ImagesToSaturate)
        {
            img.material.SetFloat("_Brightness", 1.4f);
        }
        startValue = Slider.value;
    }
    
    public override void OnUse()
    {
        UIGamepadController.Instance.ChangeRoadmap(PreviousRoadmap);
        Slider.gameObject.GetComponent<GALRORENButtonHelper>().DisableButtons();
    }

    public override void Exit()
    {
        Slider.value = startValue;
        Slider.gameObject.GetComponent<GALRORENButtonHelper>().DisableButtons();
        foreach (var img in GamepadObjects[0].ImagesToSaturate)
        {
            img.material.SetFloat("_Brightness", _prevBr);
        }
    }
}
