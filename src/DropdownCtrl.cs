/*
 * Fills extra help text into a dropdown's open option rows, using one string per option taken from
 * optionsHelpsStr.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DropdownCtrl : MonoBehaviour, IPointerUpHandler
{
    public string[] optionsHelpsStr;

    public void OnPointerUp(PointerEventData eventData)
    {
        // The option list does not exist yet at pointer release, so the lookup runs 0.1 s later;
        // if it is still missing, nothing happens.
        Invoke("loadHelpStrs", 0.1f);
    }

    private void loadHelpStrs()
    {
        Transform content = transform.Find("Dropdown List/Viewport/Content");

        if (content == null)
        {
            return;
        }

        for (int i = 0; i < optionsHelpsStr.Length; i++)
        {
            // Offset by one to skip Content's first child.
            content.GetChild(i + 1).Find("Label1").GetComponent<Text>().text = optionsHelpsStr[i];
        }
    }
}
