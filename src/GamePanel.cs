/*
 * Shows the player's money, rolls and gems from UserData.Current and applies the effect of each
 * tile the piece lands on. Start wires the die to Player.Move and Player's moved event back to
 * OnMoved, so a throw walks the piece and OnMoved then settles the tile, shows the die again and
 * may throw again through AutoRoll. All money changes go through Score, whose setter also raises
 * the league. ChargeRolls runs on the TimeManager timer and refills rolls.
 */
using SoldeFen;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main screen: score, rolls and gems, the tile effects after each walk, auto-roll and the menu buttons.
/// </summary>
public class GamePanel : MonoBehaviour
{
    /// <summary>
    /// Money needed to leave each league; the last league has no way up.
    /// </summary>
    public static long[] LEAGUE_LIMIT = { 100000, 1000000, 10000000, 100000000, 1000000000, 10000000000, 100000000000,
        1000000000000, 10000000000000, 100000000000000, 1000000000000000, 10000000000000000, 100000000000000000, 1000000000000000000 };

    public Text txtScore;
    public Text txtRolls;
    public Text txtGems;
    public Button btnAdBonus;
    public RawImage imgProfile;
    public Toggle toggleAuto;

    public static GamePanel Instance { get; private set; }

    /// <summary>
    /// The league only rises, since the loop starts at the current one. From league 0, setting
    /// 2,000,000 passes 100,000 and 1,000,000 but stops below 10,000,000, so the league becomes 2
    /// and the message shows 3.
    /// </summary>
    public double Score
    {
        get { return UserData.Current.Money; }
        set
        {
            var user = UserData.Current;
            int league = user.League;
            // League first, so the tiles redrawn by the high score change use the new league.
            while (league < LEAGUE_LIMIT.Length - 1 && value >= LEAGUE_LIMIT[league])
                league++;
            if (league != user.League)
            {
                user.League = league;
                SSingleton<UIMessage>.Instance.Show(string.Empty, GoogleDocsLocalization.Instance.Format("message_league_up", league + 1));
            }
            user.Money = value;
            txtScore.text = Utils.ToMetricPrefixString(value, 18);
        }
    }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        imgProfile.texture = UserData.Image;
        // The ranking opens from its button; found while still active, so SSingleton keeps it.
        SSingleton<RankingPanel>.Instance.gameObject.SetActive(false);
        UIDice.Instance.SetOnDice(dice => Player.Instance.Move(dice));
        Player.Instance.AddOnMoved(OnMoved);
        TimeManager.Instance.AddTimerHandler(ChargeRolls);
    }

    /// <summary>
    /// While rolls are full, RollsTime follows the clock; once RollsInterval has passed below full, they are charged back.
    /// </summary>
    void ChargeRolls(long time)
    {
        var user = UserData.Current;
        // Rolls above the maximum, from the shop or tiles, also count as full. While full,
        // RollsTime keeps following the clock, so the wait starts from the last full tick. The
        // refill then sets rolls straight to the maximum.
        if (user.Rolls >= user.RollsMax)
        {
            user.RollsTime = time;
        }
        else if (time - user.RollsTime >= user.RollsInterval)
        {
            user.Rolls = user.RollsMax;
            user.RollsTime = time;
        }
    }

    void Update()
    {
        // Redrawn every frame, so changes made to UserData elsewhere show up without any call
        // here.
        txtScore.text = Utils.ToMetricPrefixString(Score, 18);
        txtRolls.text = UserData.Current.Rolls.ToString();
        txtGems.text = UserData.Current.Gem.ToString();
    }

    void OnMoved(UIRoom room)
    {
        var user = UserData.Current;
        // Tile types are grouped by tens for money. 10s add Value, 20s add Score times Value
        // (Value 0.5 on 1,000 gives 1,500), and 30s subtract, clamped at 0. Other groups leave
        // money alone.
        switch (room.Type / 10)
        {
            case 1:
                Score += room.Value;
                SSingleton<SoundManager>.Instance.Play("coin");
                break;
            case 2:
                Score += Score * room.Value;
                SSingleton<SoundManager>.Instance.Play("coin");
                break;
            case 3:
                Score = System.Math.Max(0, Score - room.Value);
                break;
        }
        // Checked apart from the money group, on the exact type, for rolls, gems or a panel.
        switch (room.Type)
        {
            case UIRoom.TYPE_ROLL_2: user.Rolls += 2; break;
            case UIRoom.TYPE_ROLL_5: user.Rolls += 5; break;
            case UIRoom.TYPE_GEM_1: user.Gem += 1; break;
            case UIRoom.TYPE_BATTLE: SSingleton<PVPPanel>.Instance.Show(); break;
            case UIRoom.TYPE_BUILD: SSingleton<BuildingPanel>.Instance.Build(); break;
            case UIRoom.TYPE_UPGRADE:
                if (user.BuildingCount > 0)
                {
                    // Random.Range with ints excludes the upper bound, so only the first
                    // BuildingCount entries of DataManager.Building can be picked.
                    SSingleton<BuildingPanel>.Instance.Current = DataManager.Building[Random.Range(0, user.BuildingCount)];
                    BuildingUpgradePopup.Instance.Show();
                }
                break;
        }
        UIDice.Instance.ShowDice();
        AutoRoll();
    }

    /// <summary>
    /// Throws again while the auto toggle is on, the die waits and nothing else is open.
    /// </summary>
    public void AutoRoll()
    {
        // An open battle panel or any listed popup, such as one opened by the tile just landed on,
        // holds auto play until AutoRoll is called again.
        if (!toggleAuto.isOn || UIDice.Instance.State != UIDice.eDiceState.Idle || SSingleton<PVPPanel>.Instance.Visible)
            return;
        if (AdPopup.Count + CouponPopup.Count + BuildingUpgradePopup.Count + ExitPopup.Count + MessagePopup.Count + TutorialPopup.Count
            + ShopPopup.Count + PVPAdPopup.Count + OptionPopup.Count + MissionPopup.Count > 0)
            return;
        // A press followed by a release plays a tap on the roll button.
        UIDice.Instance.OnBtnRollPress();
        UIDice.Instance.OnBtnRollRelease();
    }

    #region Buttons

    public void OnToggleAuto(bool on)
    {
        toggleAuto.isOn = on;
        AutoRoll();
    }

    public void OnBtnShop(int type)
    {
        SSingleton<ShopPopup>.Instance.Show((ShopData.eType)type);
    }

    public void OnBtnOption()
    {
        SSingleton<OptionPopup>.Instance.Show();
    }

    public void OnBtnRanking()
    {
        var ranking = SSingleton<RankingPanel>.Instance;
        bool show = !ranking.gameObject.activeSelf;
        ranking.gameObject.SetActive(show);
        // Opening the ranking reselects its current tab so it shows that tab again.
        if (show)
            ranking.OnBtnTab(RankingPanel.Current);
    }

    public void OnBtnCoupon()
    {
        SSingleton<CouponPopup>.Instance.Show();
    }

    public void OnBtnAd()
    {
        SSingleton<AdPopup>.Instance.Show(AdPopup.eType.Gem);
    }

    public void OnBtnBuilding()
    {
        var panel = SSingleton<BuildingPanel>.Instance;
        // Refresh runs whether the panel was just opened or closed.
        panel.gameObject.SetActive(!panel.gameObject.activeSelf);
        panel.Refresh();
    }

    public void OnBtnExit()
    {
        SSingleton<ExitPopup>.Instance.Show();
    }

    #endregion
}
