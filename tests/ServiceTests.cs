/*
 * Drives the game's server-backed services end to end: rankings, billing, shop sheets, exit,
 * background, camera and network failure. Each test starts the game through the shared GameTest
 * base, presses panel buttons, and advances frames with Host until a condition holds. Several
 * tests read the captured output log to check that events happened, in order, and that no error
 * appeared.
 */
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using HTTP;
using UnityEngine;
using Xunit;

public class ServiceTests : GameTest
{
    /// <summary>
    /// Every wait shares the limit of 20, and each result is asserted, so a condition that never
    /// holds fails the test.
    /// </summary>
    bool Wait(System.Func<bool> done) => Host.RunUntil(done, 20f);

    [Fact]
    public void RankingTabsAskTheirTypeAndListRows()
    {
        var http = new HttpClient();
        // Twelve users are registered on the server before start: user ri gets 20000 + i*1000, so
        // r11 leads with 31000, shown as 31K.
        for (int i = 0; i < 12; i++)
            http.PostAsync(server.Url + "Login", new StringContent("{User:{Name:'r" + i + "',HighScore:" + (20000 + i * 1000) + ",LoginType:1}}")).Result.EnsureSuccessStatusCode();
        StartGame();
        var panel = SSingleton<RankingPanel>.Instance;
        panel.gameObject.SetActive(true);
        panel.OnBtnTab(1);
        Assert.True(Wait(() => UserController.Ranking.Count == 13));
        var rows = Host.FindAll<UIRankingItem>().Where(r => r.gameObject.activeSelf).Select(r => r.txtRank.text + " " + r.txtName.text + " " + r.txtScore.text);
        // Rows run by score descending, from rank 1 r11 31K to rank 12 r0 20K, with the signed-in
        // player last at rank 13 with 10K.
        Assert.Equal(Enumerable.Range(0, 12).Select(i => (i + 1) + " r" + (11 - i) + " " + (31 - i) + "K").Append("13 Google Player 10K"), rows);
        panel.OnBtnTab(0);
        Assert.True(Wait(() => UserController.Ranking.Count == 1));
        Assert.Equal("Google Player", UserController.Ranking[0].Name);
        // Tab 2 returns eleven rows from rank 3, so the player at rank 13 sits at index 10.
        panel.OnBtnTab(2);
        Assert.True(Wait(() => UserController.Ranking.Count == 11));
        Assert.Equal(10, UserController.UserIndex);
        Assert.Equal(3, UserController.Ranking[0].Rank);
        Assert.Equal(360f, panel.scroller.ScrollPosition);
        Assert.DoesNotContain("[error]", output.ToString());
    }

    [Fact]
    public void GemsAreBoughtOnlyWhenPaidVerifiedAndConsumed()
    {
        StartGame();
        var store = AndroidInAppPurchaseManager.Instance.inventory.purchases;
        GamePanel.Instance.OnBtnShop(1);
        SSingleton<ShopPopup>.Instance.OnBtnBuy(0);
        // Without paying enabled, the purchase is refused, no gems are added and the billing log
        // records why.
        Host.RunFor(1f);
        Assert.Equal(0, UserData.Current.Gem);
        Assert.Contains("[billing] purchase gems_100 refused: unpaid", output.ToString());
        // A paid purchase waits in the inventory until verified; then 100 gems are credited, the
        // purchase is consumed and Purchasing clears.
        AndroidInAppPurchaseManager.SetPaying(true);
        SSingleton<ShopPopup>.Instance.OnBtnBuy(0);
        Assert.Single(store);
        Assert.True(Wait(() => UserData.Current.Gem > 0));
        Host.RunFor(1f);
        Assert.Equal(100, UserData.Current.Gem);
        Assert.Empty(store);
        Assert.False(BillingManager.Instance.Purchasing);
        Assert.DoesNotContain("[error]", output.ToString());
    }

    [Fact]
    public void PriceComesFromTheShopSheet()
    {
        StartGame();
        GamePanel.Instance.OnBtnShop(1);
        Assert.Equal(new[] { "\\1,200", "\\5,900", "\\11,900" }, SSingleton<ShopPopup>.Instance.txtPrice.Take(3).Select(t => t.text));
        // Price gives an empty string both for rolls_10 and for an unknown id.
        Assert.Equal("", BillingManager.Instance.Price("rolls_10"));
        Assert.Equal("", BillingManager.Instance.Price("nope"));
    }

    [Fact]
    public void SheetsLoadAndShopRowsAreLocalized()
    {
        Application.systemLanguage = SystemLanguage.Korean;
        StartGame();
        Assert.Equal(new[] { 10, 3, 5, 4 }, new[] { DataManager.Shop.GetCount(), DataManager.Mission.GetCount(), DataManager.Building.GetCount(), DataManager.Tutorial.GetCount() });
        var shop = SSingleton<ShopPopup>.Instance;
        GamePanel.Instance.OnBtnShop(0);
        Assert.Equal(("주사위 10개", "5", "shop_rolls_0"), (shop.txtDesc[0].text, shop.txtPrice[0].text, shop.imgItem[0].sprite.name));
        Assert.False(shop.items[3].activeSelf);
        GamePanel.Instance.OnBtnShop(1);
        Assert.Equal(("보석 550개 (500 + 보너스 50)", "shop_gems_1"), (shop.txtDesc[1].text, shop.imgItem[1].sprite.name));
        GamePanel.Instance.OnBtnShop(2);
        Assert.Equal(("배틀 승률 0.50 → 0.55", "10"), (shop.txtDesc[3].text, shop.txtPrice[3].text));
        // DataManager.Reset reloads the sheets after each rate change, so row 9 follows the
        // current PVPRate; expected prices grow fourfold per 0.1, from 40 at 0.6 to 2560 at 0.9,
        // where the text marks the maximum.
        var prices = new[] { 0.9f, 0.6f, 0.7f }.Select(r => { UserData.Current.PVPRate = r; DataManager.Reset(); return DataManager.Shop[9]; }).ToList();
        Assert.Equal("배틀 승률 0.90 (최대)", prices[0].desc);
        Assert.Equal(new[] { 2560, 40, 160 }, prices.Select(d => d.price));
    }

    [Fact]
    public void ExitSendsScoreThenQuitsAtEndOfFrame()
    {
        StartGame();
        UserData.Current.HighScore = 77777;
        ExitPopup.Instance.Show();
        Assert.True(Wait(() => UserController.Ranking.Any(r => r.Score == 77777)));
        ExitPopup.Instance.OnBtnOK();
        var dispatcher = ResponseCallbackDispatcher.Singleton;
        // OK stops the response dispatcher at once but defers the quit by one frame, after the
        // session-end analytics line.
        Assert.False(dispatcher.gameObject.activeSelf || dispatcher.enabled);
        Assert.DoesNotContain("[quit]", output.ToString());
        Host.Step();
        string text = output.ToString();
        Assert.InRange(text.IndexOf("[analytics] end session"), 0, text.IndexOf("[quit]"));
    }

    [Fact]
    public void BackgroundChangesToAnotherAndRestoresOneStep()
    {
        StartGame();
        // A fixed seed keeps the random picks repeatable.
        Random.InitState(1);
        var bg = BackgroundManager.Instance;
        var sr = bg.GetComponent<SpriteRenderer>();
        for (int i = 0; i < 20; i++)
        {
            var last = sr.sprite;
            bg.Change();
            Assert.NotSame(last, sr.sprite);
        }
        var before = sr.sprite;
        bg.Change();
        // Restore goes back only one step, so the second call leaves the earlier sprite.
        bg.Restore();
        bg.Restore();
        Assert.Same(before, sr.sprite);
        // With a single background, Change runs on another thread under a two-second limit, so a
        // loop that never ends fails the test instead of hanging it.
        bg.backgrounds = bg.backgrounds.Take(1).ToArray();
        Assert.True(Task.Run(() => { bg.Change(); bg.Change(); }).Wait(2000));
        Assert.Same(bg.backgrounds[0], sr.sprite);
    }

    [Fact]
    public void CameraSizeFollowsScreenRatio()
    {
        // Size follows height here: 2160 / 1920 = 1.125 = 5.625 / 5.
        Screen.height = 2160;
        StartGame();
        Assert.Equal(5.625f, Camera.main.orthographicSize, 3);
        Screen.height = 1920;
        // Zeroing the size shows that the newly added CameraRatio sets it within one frame.
        Camera.main.orthographicSize = 0;
        new GameObject().AddComponent<CameraRatio>();
        Host.Step();
        Assert.Equal(5f, Camera.main.orthographicSize, 3);
    }

    [Fact]
    public void FailedRequestShowsNetworkMessage()
    {
        StartGame();
        // With the server stopped, the ranking request fails and must show the localized
        // unreachable message.
        server.Stop();
        GamePanel.Instance.OnBtnRanking();
        Assert.True(Wait(() => MessagePopup.Instance.Visible));
        Assert.Equal(GoogleDocsLocalization.Instance.Get("message_network_unreachable"), MessagePopup.Instance.txtMessage.text);
    }
}
