/*
 * Calls UIController.Instance.Action when the pointer goes down on its Button, not when it is
 * released.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UIActionButton : MonoBehaviour, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData data)
    {
        UIController.Instance.Action();
    }
}
