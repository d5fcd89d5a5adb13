/*
 * Forwards the begin, drag and end drag events this element receives to the shared ScrollRect from
 * GameSceneFactory. Dragging over this element therefore scrolls that view, which is looked up
 * again on every event.
 */
using InterfaceClass;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragInRectCtrl : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    private ScrollRect scrollRect
    {
        get
        {
            return GameSceneFactory.scrollRect;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        scrollRect.OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        scrollRect.OnDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        scrollRect.OnEndDrag(eventData);
    }
}
