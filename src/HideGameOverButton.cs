/*
 * Forwards pointer-down and pointer-up on this UI object to the matching UIManager handlers, so
 * press and release are handled separately.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HideGameOverButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    public void OnPointerDown(PointerEventData eventData)
    {
        UIManager.Instance.OnHideGameOverDown();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        UIManager.Instance.OnHideGameOverUp();
    }
}
