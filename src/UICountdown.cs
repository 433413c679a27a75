/*
 * Shows a three-step countdown on a UI image with a sound per step, then fires the unpause event,
 * restores time scale and hides itself.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UICountdown : MonoBehaviour
{
    public Image Numbers;
    public Sprite[] NumberSprites;

    public SoundAdditionalEvent SoundEvent;

    // When object enabled, start countdown
    void OnEnable()
    {
        StartCoroutine(Countdown());
    }

    // After waitframe (waits for other stuff), start countdown
    IEnumerator Countdown()
    {
        yield return new WaitForEndOfFrame();

        // Runs i = 2, 1, 0, so NumberSprites needs three entries and sounds go Timer_3 to Timer_1.
        for(int i = 2; i >= 0; i--)
        {
            Numbers.sprite = NumberSprites[i];
            SoundEvent.Invoke("Timer_" + (i + 1), false, 0, 0);
            yield return new WaitForSecondsRealtime(1f);
        }

        UIController.Instance.unpauseEvent.Invoke();
        Time.timeScale = 1f;
        gameObject.SetActive(false);
    }
}
