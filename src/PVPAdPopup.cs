/*
 * Shows the lost bet and plays a video on OK, crediting the amount to GamePanel's score only if
 * the video reports success. Closing the popup calls GamePanel's AutoRoll.
 */
using SoldeFen;
using UnityEngine.UI;

/// <summary>
/// After a lost duel: watch a video to get the bet back.
/// </summary>
public class PVPAdPopup : BasePopup<PVPAdPopup>
{
    public Text txtDesc;

    double reward;

    public void Show(double reward)
    {
        this.reward = reward;
        txtDesc.text = GoogleDocsLocalization.Instance.Format("popup_pvp_ad_message", Utils.ToMetricPrefixString(reward, 18));
        Show();
    }

    public override void OnBtnOK()
    {
        // Copied before the video starts, so the callback credits the amount shown when OK was
        // pressed.
        double money = reward;
        SSingleton<AdMob>.Instance.ShowVideo(success =>
        {
            if (success)
            {
                GamePanel.Instance.Score += money;
                SSingleton<UIMessage>.Instance.Show(GoogleDocsLocalization.Instance.Get("popup_ad_reward"), GoogleDocsLocalization.Instance.Format("message_money_increase", Utils.ToMetricPrefixString(money, 18)));
            }
        });
        base.OnBtnOK();
    }

    protected override void Close()
    {
        base.Close();
        GamePanel.Instance.AutoRoll();
    }
}
