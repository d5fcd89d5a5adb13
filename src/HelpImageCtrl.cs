/*
 * Each time the help panel is enabled, shows its UrlBtn only when GameManagerHelper.HelpUrl is
 * non-empty; a click logs an analytics event and opens that URL.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpImageCtrl : MonoBehaviour
{
    private Button urlBtn;

    private void OnEnable()
    {
        urlBtn = transform.Find("UrlBtn").GetComponent<Button>();

        if (GameManagerHelper.HelpUrl == string.Empty)
        {
            urlBtn.gameObject.SetActive(false);
        }
        else
        {
            urlBtn.gameObject.SetActive(true);
            // Old listeners are removed first so that repeated enables do not stack click
            // handlers.
            urlBtn.onClick.RemoveAllListeners();
            urlBtn.onClick.AddListener(delegate ()
            {
                Umeng.Analytics.Event("HelpInstrocution");
                Application.OpenURL(GameManagerHelper.HelpUrl);
            });
        }
    }
}
