/*
 * Runs the store actions behind the purchase, reward and restore buttons and shows each answer in
 * an AlertContainer. A paid senior purchase or a restore that finds one sets isSeniorAccount to
 * true. Nothing here sets it back to false, and a reward unlocks nothing.
 */
using InterfaceClass;
using UnityEngine;

/// <summary>
/// 内购：购买高级功能、打赏、恢复购买。只有商店回答已付款时才解锁高级功能。
/// </summary>
public class PurchaseManager : MonoBehaviour
{
    private const string seniorProductId = "com.example.survey.senior";
    private const string rewardProductId = "com.example.survey.reward";

    public void OnPurchaseClicked()
    {
        Billing.Store.Purchase(seniorProductId, paid =>
        {
            if (paid)
            {
                SettingParas.isSeniorAccount = true;
                new AlertContainer("购买成功\n所有功能已解锁");
            }
            else
            {
                new AlertContainer("购买未完成\n高级功能未解锁", true);
            }
        });
    }

    public void OnRewardBtnClicked()
    {
        Billing.Store.Purchase(rewardProductId, paid =>
        {
            if (paid)
            {
                new AlertContainer("谢谢您的打赏！");
            }
            else
            {
                new AlertContainer("打赏未完成", true);
            }
        });
    }

    public void OnRestoreClicked()
    {
        // A found earlier purchase unlocks the same features as buying.
        Billing.Store.Restore(found =>
        {
            if (found)
            {
                SettingParas.isSeniorAccount = true;
                new AlertContainer("已恢复购买\n所有功能已解锁");
            }
            else
            {
                new AlertContainer("未找到购买记录", true);
            }
        });
    }
}
