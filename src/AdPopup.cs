/*
 * Offers a reward for watching an ad and grants it once the ad ends. Show picks the message for
 * the chosen reward kind, stores the kind (and for Money, the amount) in fields, and opens the
 * popup. OnBtnOK later reads those fields inside the ad callback, so the reward matches whatever
 * Show last set. Gem rewards use a video and open only when a video is already loaded; the other
 * kinds go through an interstitial. Closing the popup resumes automatic rolling on the game panel.
 */
using SoldeFen;
using UnityEngine;
using UnityEngine.UI;

public class AdPopup : BasePopup<AdPopup>
{
    public Text txtDesc;
    public Button btnAd;
    /// <summary>
    /// Set to true when a Rolls5 reward is granted; nothing in this class sets it back to false.
    /// </summary>
    public bool Check { get; set; }

    public enum eType
    {
        Rolls,
        Money,
        Rolls5,
        Gem
    }

    /// <summary>
    /// Reward kind from the last Show call, read later by OnBtnOK and by its ad callback.
    /// </summary>
    private eType type;
    /// <summary>
    /// Amount computed in Show for the Money kind, kept so the callback grants the same figure that
    /// the message displayed.
    /// </summary>
    private long money;

    public void Show(eType type)
    {
        // While the tutorial runs the popup never opens, and the stored type and amount stay as
        // they were.
        if(TutorialPopup.Instance.IsTutorial)
            return;

        // Re-enabled on each show because OnBtnOK disables it to stop a second ad request.
        btnAd.interactable = true;

        switch(type)
        {
        case eType.Rolls:
            txtDesc.text = GoogleDocsLocalization.Instance.Get("popup_ad_message_roll");
            break;
        case eType.Money:
            // One percent of the current league's limit, with a floor of 1000. For example, a
            // limit of 50000 gives 500, which is raised to 1000, while a limit of 2000000 gives
            // 20000.
            money = (long)(GamePanel.LEAGUE_LIMIT[UserData.Current.League] * 0.01f);
            if(money < 1000)
                money = 1000;
            txtDesc.text = GoogleDocsLocalization.Instance.Format("popup_ad_message_money", money);
            break;
        case eType.Rolls5:
            txtDesc.text = GoogleDocsLocalization.Instance.Get("popup_ad_message_5_roll");
            break;
        case eType.Gem:
            txtDesc.text = GoogleDocsLocalization.Instance.Get("popup_ad_message_gem");
            break;
        }

        // Stored before the Gem availability check, so a Gem request with no loaded video still
        // replaces the previous type.
        this.type = type;

        if(this.type == eType.Gem)
        {
            // A Gem offer opens only if a video is already loaded; otherwise a no-ads message is
            // shown and the popup stays closed.
            if(SSingleton<AdMob>.Instance.IsVideoLoaded)
                base.Show();
            else
                SSingleton<UIMessage>.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Get("no_ads_count"));
        }
        else
        {
            base.Show();
        }
    }

    protected override void Close()
    {
        // Automatic rolling restarts after the popup closes.
        base.Close();
        GamePanel.Instance.AutoRoll();
    }

    public override void OnBtnOK()
    {
        // Disabled before the ad starts so a second tap cannot request another ad; Show enables it
        // again.
        btnAd.interactable = false;
        if(type == eType.Gem)
        {
            // The gem is granted only when the callback reports success, and the ad bonus button
            // is then hidden.
            SSingleton<AdMob>.Instance.ShowVideo((bool success) =>
            {
                if(success == true)
                {
                    UserData.Current.Gem += 1;
                    SSingleton<UIMessage>.Instance.Show(GoogleDocsLocalization.Instance.Get("popup_ad_reward"), GoogleDocsLocalization.Instance.Format("get_gems", 1));
                    GamePanel.Instance.btnAdBonus.gameObject.SetActive(false);
                }
            });
        }
        else
        {
            // The callback's switch reads the type field when it runs, not when the ad was
            // requested.
            SSingleton<AdMob>.Instance.ShowInterstitial(2, () =>
            {
                switch(type)
                {
                case eType.Rolls:
                    // The integer overload of Random.Range excludes its upper bound, so this
                    // grants 1 to 5 rolls.
                    int rolls = Random.Range(1, 6);
                    UserData.Current.Rolls += rolls;
                    SSingleton<UIMessage>.Instance.Show(GoogleDocsLocalization.Instance.Get("popup_ad_reward"), GoogleDocsLocalization.Instance.Format("get_rolls", rolls));
                    // The counter is incremented before the checks. Counts 1 to 4 send a numbered
                    // first-time event, exactly 5 sends the 5over event, and later counts send
                    // none. Retention events fire only at counts 1, 5 and 10.
                    int rollAdCount = ++UserData.Current.RollAdCount;
                    if (rollAdCount < 5)
                    {
                        IgaworksManager.FirstTimeExperience(string.Format("AD_video_roll_random_{0}", rollAdCount), string.Empty);
                    }
                    else if(rollAdCount == 5)
                        IgaworksManager.FirstTimeExperience("AD_video_roll_random_5over", string.Empty);

                    if(rollAdCount == 1)
                        IgaworksManager.Retention("AD_video_roll_random_1", string.Empty);
                    else if(rollAdCount == 5)
                        IgaworksManager.Retention("AD_video_roll_random_5", string.Empty);
                    else if(rollAdCount == 10)
                        IgaworksManager.Retention("AD_video_roll_random_10over", string.Empty);
                    break;
                case eType.Money:
                    // Adds the amount that Show computed and displayed.
                    GamePanel.Instance.Score += money;
                    SSingleton<UIMessage>.Instance.Show(GoogleDocsLocalization.Instance.Get("popup_ad_reward"), GoogleDocsLocalization.Instance.Format("message_money_increase", Utils.ToMetricPrefixString(money, 18)));
                    SSingleton<PVPPanel>.Instance.particle.Play();
                    break;
                case eType.Rolls5:
                    Check = true;
                    UserData.Current.Rolls += 5;
                    SSingleton<UIMessage>.Instance.Show(GoogleDocsLocalization.Instance.Get("popup_ad_reward"), GoogleDocsLocalization.Instance.Format("get_rolls", 5));
                    // Uses the same counting scheme as the Rolls branch, kept in a separate
                    // counter.
                    int rolls5AdCount = ++UserData.Current.Roll5AdCount;
                    if (rolls5AdCount < 5)
                    {
                        IgaworksManager.FirstTimeExperience(string.Format("AD_video_5rolls_{0}", rolls5AdCount), string.Empty);
                    }
                    else if (rolls5AdCount == 5)
                        IgaworksManager.FirstTimeExperience("AD_video_5rolls_5over", string.Empty);

                    if (rolls5AdCount == 1)
                        IgaworksManager.Retention("AD_video_5rolls_1", string.Empty);
                    else if (rolls5AdCount == 5)
                        IgaworksManager.Retention("AD_video_5rolls_5", string.Empty);
                    else if (rolls5AdCount == 10)
                        IgaworksManager.Retention("AD_video_5rolls_10over", string.Empty);
                    break;
                }
                // Hides the ad bonus button after any interstitial reward, whatever the kind.
                GamePanel.Instance.btnAdBonus.gameObject.SetActive(false);
            });
        }

        // Runs right after the ad call returns, whatever the outcome of the ad.
        base.OnBtnOK();
    }
}
