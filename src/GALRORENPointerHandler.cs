/*
 * Exposes pointer enter and exit on this UI object as UnityEvents, so responses can be wired in
 * the Inspector.
 */
using UnityEngine;

using UnityEngine.EventSystems;

using UnityEngine.Events;


public class GALRORENPointerHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public UnityEvent onPointerEnter;
    public UnityEvent onPointerExit;

    public void OnPointerEnter(PointerEventData eventData)
    {
        onPointerEnter.Invoke();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        onPointerExit.Invoke();
    }

}
