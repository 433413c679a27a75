/*
 * Implements pointer-enter on a Button, but Start and OnPointerEnter do nothing when called.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UICustomButton : MonoBehaviour ,IPointerEnterHandler
{

	void Start () {
		
	}

    public void OnPointerEnter(PointerEventData data)
    {
    }
}
