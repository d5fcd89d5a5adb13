/*
 * Shows a short message on the Canvas. A new prefab copy is made for each call, its Label receives
 * the text, and a two-second DOTween fade to zero alpha ends by destroying the whole alert object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace InterfaceClass
{
    /// <summary>
    /// 短暂提示：Canvas下的AlertContainer(Clone)/Label，2秒内淡出后自行销毁；警告为红字
    /// </summary>
    public class AlertContainer
    {
        public AlertContainer(string message, bool isWarning = false)
        {
            GameObject alert = GameObject.Instantiate(Resources.Load("Prefabs/Others/AlertContainer")) as GameObject;
            alert.transform.SetParent(GameObject.Find("Canvas").transform, false);
            Text label = alert.transform.Find("Label").GetComponent<Text>();
            label.text = isWarning ? SettingParas.alertStr(message) : message;
            ShortcutExtensions46.DOFade(label, 0f, 2f).OnComplete(() => GameObject.Destroy(alert));
        }
    }
}
