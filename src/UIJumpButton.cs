/*
 * Sends a jump to the character through UIController.Instance.Jump as soon as the Button is
 * pressed down.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UIJumpButton : MonoBehaviour, IPointerDownHandler
{
	
	public void OnPointerDown(PointerEventData data)
	{
		UIController.Instance.Jump();
	}
}
