/*
 * Gameplay tests on a started game: dice throws, the hourly roll refill, shop rows, tile values,
 * popups, ad rewards, coupons, buildings, duels, leagues and auto-roll. Play finishes the tutorial
 * and waits for the server clock, so time-based checks start from real time. Random.InitState
 * fixes the face that the stub physics rolls, which makes dice outcomes repeatable. Most tests
 * compare visible texts against localized strings fetched with L.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
    static UserData U => UserData.Current;
    static string L(string key) => GoogleDocsLocalization.Instance.Get(key);

    /// <summary>
    /// Past the tutorial, a tick after the server's clock is in (a fresh profile's clock starts at 0 until then).
    /// </summary>
    void Play()
    {
        StartGame();
        // Setting Tutorial to the tutorial's step count marks every step as done.
        U.Tutorial = DataManager.Tutorial.GetCount();
        Assert.True(Until(() => TimeManager.Instance.IsSynced));
        Host.RunFor(1f);
    }

    [Fact]
    public void ThrowSpendsRollWalksFaceAndLandsThenIdles()
    {
        Play();
        var d = UIDice.Instance;
        Random.InitState(2);
        d.OnBtnRollPress();
        // A fresh profile has 50 rolls, and pressing the button spends one straight away.
        Assert.Equal(49, U.Rolls);
        d.OnBtnRollRelease();
        Assert.NotEqual(new Vector3(-180f, -180f, -180f), d.bodyDice.angularVelocity);
        Assert.True(Until(() => d.State == UIDice.eDiceState.Result));
        Assert.True(d.bodyDice.IsSleeping());
        // The face is read from the child of tmDice with the smallest world z, whose name is its
        // number. The voice line must name that same number.
        int face = int.Parse(d.tmDice.Cast<Transform>().OrderBy(t => t.position.z).First().name);
        Assert.Contains("[sound] voice_dice_en_0" + face, output.ToString());
        Assert.True(Until(() => d.State == UIDice.eDiceState.Idle));
        // One step sound is played for each square moved, so the count of step lines equals the
        // face.
        Assert.Equal(face, output.ToString().Split('\n').Count(l => l.StartsWith("[sound] step")));
        var room = Player.Instance.rooms[face];
        Assert.Equal(1, room.Type / 10);
        // A landing tile whose type is in the 10s adds its value to the starting 1000 money.
        Assert.Equal(1000 + room.Value, U.Money);
        d.OnBtnRollPress();
        Assert.Equal(UIDice.eDiceState.Press, d.State);
        Assert.Equal(48, U.Rolls);
        Assert.DoesNotContain("[error]", output.ToString());
    }

    [Fact]
    public void NoRollsLeftOpensTheRollsShopAndTheyComeBackAfterTheInterval()
    {
        Play();
        U.Rolls = 0;
        // After 2 seconds of waiting, the refill countdown reads 59:5x, so the wait is one hour.
        Host.RunFor(2f);
        UIDice.Instance.OnBtnRollPress();
        Assert.Equal(UIDice.eDiceState.Idle, UIDice.Instance.State);
        Assert.Equal(1, ShopPopup.Count);
        Assert.Equal(L("not_enough_rolls"), SSingleton<UIMessage>.Instance.txtTitle.text);
        Assert.Matches("^Next roll in 59:5[0-9]$", SSingleton<UIMessage>.Instance.txtMessage.text);
        // Stepping in 1-second ticks for about 3592 seconds, rolls are still 0. Ten more seconds
        // pass the hour and give all 50 back at once.
        Host.RunFor(3590f, 1f);
        Assert.Equal(0, U.Rolls);
        Host.RunFor(10f, 1f);
        Assert.Equal(50, U.Rolls);
        UIDice.Instance.OnBtnRollPress();
        Assert.Equal(UIDice.eDiceState.Press, UIDice.Instance.State);
    }

    [Fact]
    public void ShopTopRowsUpgradeBattleBuyMoneyAndOpenAdOffers()
    {
        Play();
        var p = ShopPopup.Instance;
        p.Show(ShopData.eType.Top);
        Assert.Equal(("Battle win rate 0.50 → 0.55", "10"), (p.txtDesc[3].text, p.txtPrice[3].text));
        U.Gem = 10;
        // The win-rate row costs 10 gems at 0.50 and raises the rate by 0.05. The price then
        // doubles to 20.
        p.OnBtnBuy(3);
        Assert.Equal((0, 0.55f), (U.Gem, U.PVPRate));
        Assert.Equal(("Battle win rate 0.55 → 0.60", "20"), (p.txtDesc[3].text, p.txtPrice[3].text));
        U.Gem = 19;
        p.OnBtnBuy(3);
        // With 19 of the 20 gems needed, nothing changes except the message.
        Assert.Equal((19, 0.55f), (U.Gem, U.PVPRate));
        Assert.Equal(L("not_enough_gems"), UIMessage.Instance.txtMessage.text);
        // Seven buys from 0.55 cost 20+40+80+160+320+640+1280 = 2540 and reach the 0.90 cap. The
        // eighth buy is refused, which leaves the extra 5 gems.
        U.Gem = 2540 + 5;
        for (int i = 0; i < 8; i++)
            p.OnBtnBuy(3);
        Assert.Equal(("Battle win rate 0.90 (max)", 5), (p.txtDesc[3].text, U.Gem));
        // Row 2 spends the last 5 gems and sets the score to 11000.
        p.OnBtnBuy(2);
        Assert.Equal((0, 11000d), (U.Gem, GamePanel.Instance.Score));
        p.OnBtnBuy(0);
        Assert.Equal((true, L("popup_ad_message_roll")), (AdPopup.Instance.Visible, AdPopup.Instance.txtDesc.text));
        AdPopup.Instance.OnBtnCancel();
        // Row 1's gem ad offer is tried only after a video has been loaded and a second has been
        // played.
        SSingleton<AdMob>.Instance.LoadVideo();
        Host.RunFor(1f);
        p.OnBtnBuy(1);
        Assert.Equal((true, L("popup_ad_message_gem")), (AdPopup.Instance.Visible, AdPopup.Instance.txtDesc.text));
    }

    [Theory]
    [InlineData(12, 1, 2, 5000, 0, 12, 2000, "+$2,000")]
    [InlineData(22, 0, 2, 10000, 0, 22, 0.06, "+6%")]
    [InlineData(31, 1, 2, 10000, 0, 31, 1000, "-$1,000")]
    [InlineData(42, 0, 0, 10000, 0, 42, 0, "+5 Rolls")]
    [InlineData(62, 0, 0, 10000, 0, 61, 0, "Build")]
    [InlineData(62, 0, 0, 10000, 1, 62, 0, "Upgrade")]
    [InlineData(61, 0, 0, 10000, 5, 62, 0, "Upgrade")]
    public void TileValueAndTextByType(int type, int league, int upgrade, double high, int buildings, int shown, double value, string text)
    {
        StartGame();
        U.League = league;
        U.UpgradeLevel[UserData.UPGRADE_PLAYER] = upgrade;
        U.HighScore = high;
        U.BuildingCount = buildings;
        var room = Player.Instance.rooms[1];
        room.Type = type;
        Assert.Equal(shown, room.Type);
        if (type < 40)
            Assert.Equal(value, room.Value, 6);
        Assert.Equal(text, room.txtValue.text);
    }

    [Fact]
    public void PopupRunsHandlersOnceAndCloses()
    {
        StartGame();
        var p = MessagePopup.Instance;
        int ok = 0, cancel = 0;
        MessagePopup.Show("a", MessagePopup.eButtonStyle.OKCancel, () => ok++);
        Assert.True(p.Visible && p.btnCancel.activeSelf);
        Assert.Equal(1, MessagePopup.Count);
        p.OnBtnOK();
        // The second OK must not run the handler again.
        p.OnBtnOK();
        Assert.Equal(1, ok);
        Assert.False(p.Visible);
        Assert.Equal(0, MessagePopup.Count);
        Assert.True(p.gameObject.activeSelf);
        // The popup hides at once but its object stays active until a short close has run.
        Host.RunFor(0.3f);
        Assert.False(p.gameObject.activeSelf);
        MessagePopup.Show("b", () => ok++);
        p.OnCancel += () => cancel++;
        // Cancel runs the added OnCancel handler and not the OK handler given to Show.
        p.OnBtnCancel();
        Assert.Equal((1, 1, false), (ok, cancel, p.Visible));
        MessagePopup.Show("c");
        Assert.True(MessagePopup.ClosePopup());
        Assert.False(p.Visible);
        // ClosePopup reports whether there was an open popup to close.
        Assert.False(MessagePopup.ClosePopup());
    }

    [Fact]
    public void AdRewardGrantsFiveRollsAfterInterstitial()
    {
        StartGame();
        var p = AdPopup.Instance;
        // Before the tutorial is done, the ad offer is not shown at all.
        p.Show(AdPopup.eType.Rolls5);
        Assert.False(p.Visible);
        U.Tutorial = DataManager.Tutorial.GetCount();
        p.Show(AdPopup.eType.Rolls5);
        Assert.True(p.Visible);
        p.OnBtnOK();
        Assert.False(p.Visible);
        // The five rolls arrive only after a second, once the interstitial has been logged.
        Assert.Equal(50, U.Rolls);
        Host.RunFor(1f);
        Assert.Equal(55, U.Rolls);
        Assert.Contains("[ad] interstitial 2", output.ToString());
    }

    void Submit(string code)
    {
        var p = CouponPopup.Instance;
        p.txtCoupon.text = code;
        p.OnBtnSubmit();
        // The submit button is disabled while the request runs, so waiting for it to come back
        // means the server's answer has been handled.
        Assert.True(Until(() => p.btnSubmit.interactable));
    }

    [Fact]
    public void CouponRedeemedOnceWithDash()
    {
        StartGame();
        CouponPopup.Instance.Show();
        Submit("gift2026");
        Assert.Equal((10, 55), (U.Gem, U.Rolls));
        Assert.Equal("You got 5 rolls and 10 gems!", MessagePopup.Instance.txtMessage.text);
        Assert.Equal("", CouponPopup.Instance.txtCoupon.text);
        // The same code typed in capitals is refused the second time, and gems and rolls stay at
        // 10 and 55.
        Submit("GIFT2026");
        Assert.Equal((10, 55), (U.Gem, U.Rolls));
        Assert.Equal(L("message_coupon_invalid"), MessagePopup.Instance.txtMessage.text);
    }

    [Theory]
    [InlineData("", false, 0)]
    [InlineData("ABC1234", true, 0)]
    [InlineData("ABCD123456", true, 0)]
    [InlineData(" friends99", false, 3)]
    public void CouponLengthRules(string code, bool invalid, int gems)
    {
        StartGame();
        var p = CouponPopup.Instance;
        p.Show();
        p.txtCoupon.text = code;
        p.OnBtnSubmit();
        // Codes rejected locally show a message and keep the button enabled, because nothing is
        // sent. " friends99" has ten characters, the same as the rejected "ABCD123456", yet it is
        // sent and gives 3 gems, so the test expects the leading space not to count.
        Assert.Equal(invalid, MessagePopup.Instance.Visible);
        Assert.Equal(gems == 0, p.btnSubmit.interactable);
        Assert.True(Until(() => p.btnSubmit.interactable));
        Assert.Equal(gems, U.Gem);
    }

    [Fact]
    public void BuildingUpgradeSpendsPriceAndRaisesLevel()
    {
        StartGame();
        var rooms = Player.Instance.rooms;
        // Room 10 is an empty build spot (61) until a building exists, and then it shows 62.
        Assert.Equal(61, rooms[10].Type);
        BuildingPanel.Instance.Build();
        Assert.Equal(1, U.BuildingCount);
        Assert.Equal(62, rooms[10].Type);
        BuildingPanel.Instance.OnBtnBuilding(0);
        var p = BuildingUpgradePopup.Instance;
        Assert.True(p.Visible);
        Assert.Equal("1K", p.txtPrice.text);
        p.OnBtnUpgrade();
        // The upgrade costs the 1K shown and takes money from 1000 to 0.
        Assert.Equal((1, 0d), (U.BuildingLevel[0], U.Money));
        Assert.Equal("Lv 3", p.txtLevel[1].text);
        p.OnBtnUpgrade();
        Assert.Equal((1, 0d), (U.BuildingLevel[0], U.Money));
        Assert.Equal(L("not_enough_money"), UIMessage.Instance.txtMessage.text);
    }

    [Fact]
    public void DuelBetsTenthOrAllIn()
    {
        StartGame();
        var g = GamePanel.Instance;
        var v = PVPPanel.Instance;
        g.Score = 1234;
        v.Show();
        // The bet is a tenth of the score rounded up: 1234 / 10 = 123.4 gives 124.
        Assert.Equal("124", v.txtBet.text);
        // A rate of 1 forces a win (1234 + 124 = 1358), and a rate of 0 later forces a loss (1234
        // − 124 = 1110).
        U.PVPRate = 1;
        v.OnBtnSelect(0);
        Assert.Equal(1358, g.Score);
        g.Score = 1234;
        v.Show();
        U.PVPRate = 0;
        v.OnBtnSelect(1);
        Assert.Equal(1110, g.Score);
        Host.RunFor(3.5f);
        Assert.False(PVPAdPopup.Instance.Visible || v.Visible);
        v.Show();
        Host.RunFor(1f);
        Assert.True(v.btnAllIn.interactable);
        Assert.Equal("All", v.txtAllIn.text);
        v.OnBtnAllIn();
        MessagePopup.Instance.OnBtnOK();
        // Confirming all-in records the current server time as the start of its cooldown.
        Assert.Equal(TimeManager.CurrentTime, U.PVPAllInTime);
        v.OnBtnSelect(0);
        Assert.Equal(0, g.Score);
        Assert.True(Until(() => PVPAdPopup.Instance.Visible));
        PVPAdPopup.Instance.OnBtnOK();
        // Accepting the ad after the all-in loss gives back the 1110 that was bet.
        Assert.True(Until(() => g.Score == 1110));
        Host.RunFor(3f);
        v.Show();
        Host.RunFor(170f, 0.5f);
        Assert.False(v.btnAllIn.interactable);
        // More than 173 seconds after the all-in, under 10 seconds of cooldown remain. Ten seconds
        // later the button is enabled again, so the cooldown is about three minutes.
        Assert.Matches("^00:0[0-9]$", v.txtAllIn.text);
        Host.RunFor(10f);
        Assert.True(v.btnAllIn.interactable);
        Assert.Equal("All", v.txtAllIn.text);
        Assert.DoesNotContain("[error]", output.ToString());
    }

    [Fact]
    public void DuelBetIsTenthRoundedUp()
    {
        StartGame();
        GamePanel.Instance.Score = 1000;
        PVPPanel.Instance.Show();
        // An exact tenth is not rounded: 1000 gives 100.
        Assert.Equal("100", PVPPanel.Instance.txtBet.text);
    }

    [Fact]
    public void LeagueRisesWithScoreAndTilesFollow()
    {
        StartGame();
        var g = GamePanel.Instance;
        g.Score = 99999;
        Assert.Equal(0, U.League);
        g.Score = 100000;
        Assert.Equal(1, U.League);
        // The message shows the new league one-based, so league 1 is announced as 2.
        Assert.Equal(GoogleDocsLocalization.Instance.Format("message_league_up", 2), UIMessage.Instance.txtMessage.text);
        Assert.Equal((10000d, 10000d), (Player.Instance.rooms[1].Value, Player.Instance.rooms[4].Value));
        g.Score = 0;
        // The league never drops when the score falls.
        Assert.Equal(1, U.League);
        g.Score = 1e7;
        // A single large score can jump several leagues, here straight to 3.
        Assert.Equal(3, U.League);
    }

    [Fact]
    public void AutoRollOnlyWhileToggleOnAndNothingOpen()
    {
        Play();
        var g = GamePanel.Instance;
        var d = UIDice.Instance;
        Random.InitState(2);
        g.AutoRoll();
        MessagePopup.Show("x");
        g.OnToggleAuto(true);
        MessagePopup.Instance.OnBtnOK();
        PVPPanel.Instance.Show();
        // AutoRoll must not roll while the duel panel is open, even with the toggle on.
        g.AutoRoll();
        Assert.Equal(0, U.DoRoll);
        PVPPanel.Instance.Hide();
        // Hiding the panel starts a roll by itself, with no AutoRoll call.
        Assert.Equal((1, UIDice.eDiceState.Roll), (U.DoRoll, d.State));
        g.AutoRoll();
        // A call during a roll does not start another one.
        Assert.Equal(1, U.DoRoll);
        Assert.True(Until(() => U.DoRoll == 2));
        g.OnToggleAuto(false);
        Host.RunFor(5f);
        // With the toggle off, no third roll comes and the dice rest in Idle.
        Assert.Equal((2, UIDice.eDiceState.Idle), (U.DoRoll, d.State));
    }
}
