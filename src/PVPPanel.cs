/*
 * Runs a betting duel in which the player picks one of two safes and wins or loses a stake against
 * the game score. Show resets the panel and sets the default stake to a tenth of the score.
 * OnBtnAllIn can raise the stake to all of the user's money once per cooldown, and OnBtnSelect
 * settles the round with a random roll against the user's win rate. A timer callback keeps the
 * all-in button and its countdown in step with the last all-in time. After each round the panel
 * hides itself after three seconds and may show an ad.
 */
using EnhancedUI.EnhancedScroller;
using SoldeFen;
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PVPPanel : SSingleton<PVPPanel>
{
    /// <summary>
    /// Cooldown added to PVPAllInTime before it is compared with the timer's current time.
    /// </summary>
    private const long ALLIN_INTERVAL = 180;

    public Sprite[] texSafe;
    public Sprite[] texResult;
    public GameObject select;
    Button[] buttons;
    public GameObject result;
    public Image imgSafe;
    public Image imgResult;
    public Text txtName;
    public Text txtMoney;
    public Text txtResult;
    public Button btnClose;
    public Button btnAllIn;
    public Text txtAllIn;
    public Text txtBet;
    pRanking[] users = new pRanking[10];
    public CanvasGroup safes;
    public Image[] imgSafes;
    public ParticleSystem particle;

    public bool Visible { get; private set; }

    private RectTransform rtm;
    private int userCount;
    private float spinTime = 0f;
    private pRanking enemy;
    private double reward;
    private int selection;
    private bool allin;

    void Awake()
    {
        // The singleton instance is assigned in Awake so that other classes can reach the panel
        // while it is hidden.
        _instance = this;
        rtm = transform as RectTransform;
        buttons = select.GetComponentsInChildren<Button>();
        rtm.anchoredPosition = Vector2.zero;
    }

    void Start()
    {
        // Hidden at startup; Hide also restarts automatic rolling.
        Hide();
        TimeManager.Instance.AddTimerHandler(delegate(long time)
        {
            // The button is re-enabled only while the safes can still be selected and no all-in is
            // active this round.
            if (time > UserData.Current.PVPAllInTime + ALLIN_INTERVAL)
            {
                txtAllIn.text = "All";
                if(safes.interactable && allin == false)
                {
                    btnAllIn.interactable = true;
                }
            }

            else
            {
                txtAllIn.text = TimeManager.ToString(UserData.Current.PVPAllInTime + ALLIN_INTERVAL - time, TimeManager.TimeFormat.MS);
                btnAllIn.interactable = false;
            }
        });
    }

    public void Show()
    {
        Visible = true;
        gameObject.SetActive(true);
        select.SetActive(false);
        result.SetActive(false);
        buttons[0].interactable = buttons[1].interactable = true;
        buttons[0].gameObject.SetActive(true);
        buttons[1].gameObject.SetActive(true);

        // All three safe images are reset to the first sprite.
        imgSafes[0].sprite = imgSafe.sprite = imgSafes[1].sprite = texSafe[0];
        // The default stake is the score divided by ten, rounded up; for example, 1234 gives 124.
        reward = System.Math.Ceiling(GamePanel.Instance.Score / 10);

        safes.interactable = true;
        btnClose.interactable = true;

        txtBet.text = Utils.ToMetricPrefixString(reward, 18);
        allin = false;
        particle.Stop();

        // Starts a video load if none is loaded or loading, so that one may be ready for the ad
        // offer after a loss.
        if (SSingleton<AdMob>.Instance.IsVideoLoaded == false && SSingleton<AdMob>.Instance.IsVideoLoading == false)
            SSingleton<AdMob>.Instance.LoadVideo();
    }

    public void Hide()
    {
        Visible = false;
        gameObject.SetActive(false);
        GamePanel.Instance.AutoRoll();
    }

    public void OnBtnDice(int index)
    {
        btnAllIn.interactable = btnClose.interactable = false;
        buttons[0].interactable = buttons[1].interactable = false;
        // Hides the option not chosen: index 0 hides 1, and index 1 hides 0.
        buttons[(index + 1) % 2].gameObject.SetActive(false);
        UIDice.Instance.Roll();
        selection = index;
        UserData.Current.PVPTotal++;
    }

    /// <summary>
    /// After two seconds, a win shows an interstitial and a loss opens the ad offer for the lost
    /// stake.
    /// </summary>
    IEnumerator AnimAds(bool win)
    {
        yield return new WaitForSeconds(2.0f);
            if(win)
                SSingleton<AdMob>.Instance.ShowInterstitial(3, null);
            else
                SSingleton<PVPAdPopup>.Instance.Show(reward);
    }

    IEnumerator AnimHide()
    {
        yield return new WaitForSeconds(3.0f);
        if (Visible)
            Hide();
    }

    public void OnBtnAllIn()
    {
        // Money is captured now, so the confirmed stake is the amount shown in the prompt.
        double money = UserData.Current.Money;
        MessagePopup.Show(GoogleDocsLocalization.Instance.Format("message_allin", Utils.ToMetricPrefixString(money, 18)), MessagePopup.eButtonStyle.OKCancel, delegate
        {
            btnAllIn.interactable = false;
            reward = money;
            txtBet.text = Utils.ToMetricPrefixString(money, 18);
            allin = true;
            // The cooldown starts on confirmation, and the timer callback then keeps the button
            // disabled until it has elapsed.
            UserData.Current.PVPAllInTime = TimeManager.CurrentTime;
        });
    }

    public void OnBtnSelect(int index)
    {
        btnAllIn.interactable = btnClose.interactable = false;
        buttons[0].interactable = buttons[1].interactable = false;

        selection = index;

        UserData.Current.PVPTotal++;

        btnClose.interactable = true;
        // Locking the safes ends the round; only the close button stays usable.
        safes.interactable = false;

        result.SetActive(true);

        // A win happens when a uniform value from 0 to 1 is below PVPRate; for example, a rate of
        // 0.3 wins about 30% of rounds.
        bool win = UnityEngine.Random.value < UserData.Current.PVPRate;

        imgResult.sprite = texResult[win ? 0 : 1];
        imgResult.SetNativeSize();

        txtResult.text = GoogleDocsLocalization.Instance.Format(win ? "pvp_result_win" : "pvp_result_lose", Utils.ToMetricPrefixString(reward, 18));

        if (win == true)
        {
            UserData.Current.PVPWin++;
            GamePanel.Instance.Score += reward;
            // The chosen safe gets texSafe[1] and the other gets texSafe[2]; a loss swaps these.
            imgSafes[index].sprite = texSafe[1];
            imgSafes[(index + 1) % 2].sprite = texSafe[2];
            particle.Play();
            SSingleton<SoundManager>.Instance.Play("coin");
            SSingleton<SoundManager>.Instance.Play("pvp_win");
            StartCoroutine(AnimAds(true));

            // Retention events fire only at exactly 5, 30, 50, 100 and 300 wins.
            switch (UserData.Current.PVPWin)
            {
            case 5:
                IgaworksManager.Retention("Battle_win_5", string.Empty);
                break;
            case 30:
                IgaworksManager.Retention("Battle_win_30", string.Empty);
                break;
            case 50:
                IgaworksManager.Retention("Battle_win_50", string.Empty);
                break;
            case 100:
                IgaworksManager.Retention("Battle_win_100", string.Empty);
                break;
            case 300:
                IgaworksManager.Retention("Battle_win_300", string.Empty);
                break;
            }
        }
        else
        {
            GamePanel.Instance.Score -= reward;
            SSingleton<SoundManager>.Instance.Play("pvp_lose");
            imgSafes[(index + 1) % 2].sprite = texSafe[1];
            imgSafes[index].sprite = texSafe[2];
            // A loss opens the ad offer only when the score is exactly zero or the stake was an
            // all-in.
            if (GamePanel.Instance.Score == 0 || allin == true)
                StartCoroutine(AnimAds(false));
        }

        // AnimHide checks Visible, so a panel that was already closed is not hidden again.
        StartCoroutine(AnimHide());
    }
}
