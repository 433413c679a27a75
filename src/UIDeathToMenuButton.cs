/*
 * On pointer release, goes to the menu through ReturnToMenuOk, with no confirmation panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UIDeathToMenuButton : MonoBehaviour, IPointerUpHandler
{
	public void OnPointerUp(PointerEventData data)
	{
		UIController.Instance.ReturnToMenuOk();
	}
}
