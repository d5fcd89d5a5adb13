/*
 * Fades a label's Text to transparent in four linear 0.2-second DOTween loops, then resets it:
 * playFadeAnimation empties the parent InputField and restores grey, while playFadeAnimation2
 * empties the label itself and restores black.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LabelCtrl : MonoBehaviour {

	public void playFadeAnimation()
    {
       ShortcutExtensions46.DOFade(base.GetComponent<Text>(),0f,0.2f).SetLoops(4).SetEase(Ease.Linear).OnComplete(clearInputField);
    }

    private void clearInputField()
    {
        base.transform.parent.GetComponent<InputField>().text = string.Empty;
        base.GetComponent<Text>().color = new Color(0.6078f, 0.6078f, 0.6078f);

    }

    public void playFadeAnimation2()
    {
        ShortcutExtensions46.DOFade(base.GetComponent<Text>(), 0f, 0.2f).SetLoops(4).SetEase(Ease.Linear).OnComplete(clearLabel);
    }

    private void clearLabel()
    {
        base.GetComponent<Text>().text=string.Empty;
        base.GetComponent<Text>().color = Color.black;

    }
}
