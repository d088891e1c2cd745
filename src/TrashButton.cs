/*
 * Forwards pointer enter and exit events on this object to the matching handlers on the TrashUI
 * singleton.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TrashButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler{

	public void OnPointerEnter (PointerEventData eventData) {
		TrashUI.Instance.OnPointerEnter ();
	}

	public void OnPointerExit (PointerEventData eventData) {
		TrashUI.Instance.OnPointerExit ();
	}
}
