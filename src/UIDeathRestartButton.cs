/*
 * On pointer release, reloads the current level through
 * UIController.Instance.RestartFromDeathScreen.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UIDeathRestartButton : MonoBehaviour, IPointerUpHandler
{
	public void OnPointerUp(PointerEventData data)
	{
		UIController.Instance.RestartFromDeathScreen();
	}
}
