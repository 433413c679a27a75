/*
 * Scrolls this UI element upward each frame until its anchored y reaches MaxY, then unlocks
 * settings input, turns off GALRORENCheater.immortality and loads level (-1, -1), the same call
 * ReturnToMenuOk uses for the menu. The scroll restarts every time the object is enabled.
 */
using System.Collections;
using UnityEngine;

public class TitlesUp : MonoBehaviour
{
    private RectTransform _rectTransform;
    public float MaxY;

    void OnEnable()
    {
        _rectTransform = GetComponent<RectTransform>();
        StartCoroutine(Up());
    }

    private IEnumerator Up()
    {
        while (_rectTransform.anchoredPosition.y < MaxY)
        {

            // The speed is 200 units per second of scaled time, so a Time.timeScale of 0 holds it
            // still.
            _rectTransform.anchoredPosition = new Vector2(_rectTransform.anchoredPosition.x,
                _rectTransform.anchoredPosition.y + Time.deltaTime * 200);
            yield return new WaitForEndOfFrame();
        }
        UIGamepadController.Instance.lockSettingsInput = false;
        GALRORENCheater.immortality = false;
        InfoLoadManager.Instance.LoadLevel(-1, -1);
    }
}
