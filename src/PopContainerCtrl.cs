/*
 * Closes the pop-up it is attached to when a touch ends outside it. On the frame the first touch
 * lifts, it raycasts all UI under that point through the EventSystem. It then deactivates its own
 * GameObject unless some hit is tagged PopContainer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class PopContainerCtrl : MonoBehaviour {
    private void Update()
    {
        if(Input.touchCount == 0 || Input.GetTouch(0).phase!= TouchPhase.Ended)
        {
            return;
        }

        if(isPointerOverShowContainer()==false)
        {
            gameObject.SetActive(false);
        }
    }

    private bool isPointerOverShowContainer()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = Input.GetTouch(0).position;
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        if(results.Count!=0)
        {
            for (int i = 0, count = results.Count; i < count; i++)
            {
                if (results[i].gameObject.tag == "PopContainer")
                {
                    return true;
                }
            }
        }
        return false;
    }
}
