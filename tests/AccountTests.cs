using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class AccountTests : GameTest
{
    static bool InMain() { return SceneManager.GetActiveScene().name == "Main"; }
    /// <summary>
    /// True while any LoadingPanel has its buttons object active, which means the sign-in choice is
    /// on screen.
    /// </summary>
    static bool ButtonsShown() { return Host.FindAll<LoadingPanel>().Any(p => p.buttons.activeSelf); }

    void Logout()
    {
        OptionPopup.Instance.OnBtnLogout();
        // Waiting for the buttons makes sure a LoadingPanel exists before SignIn takes the first
        // one.
        Assert.True(Until(ButtonsShown));
    }

    void SignIn(int button)
    {
        // The button index picks the sign-in route. These tests use 0, whose account comes back
        // with the same ID, and 2, which gives a fresh guest ID.
        Host.FindAll<LoadingPanel>().First().OnBtnClicked(button);
        Assert.True(Until(InMain));
        Host.RunFor(0.2f);
    }

    bool FacebookIdTaken()
    {
        pCheckExist answer = null;
        UserController.CheckExist(new pCheckExist { LoginType = UserData.LOGIN_FACEBOOK, UserID = "fb-10001" }, r => answer = (pCheckExist)r);
        // Each evaluation sends a new CheckExist and waits for its own reply. Wrapped in Until,
        // this repeats the query until the server reports the Facebook ID as existing.
        return Until(() => answer != null) && !answer.IsNew;
    }

    [Fact]
    public void StoredValuesAreEncryptedAndReadBack()
    {
        StartGame();
        UserData.Current.Money = 12345;
        UserData.Current.Gem = 77;
        UserData.Current.BuildingLevel[3] = 4;
        // The raw PlayerPrefs strings must not show the plain numbers, so the values are stored in
        // encoded form.
        Assert.DoesNotContain("12345", PlayerPrefs.GetString(UserData.KEY_MONEY));
        Assert.NotEqual("77", PlayerPrefs.GetString(UserData.KEY_GEM));
        // Clearing both caches forces the next reads to decode PlayerPrefs, not return values held
        // in memory.
        UserDataManager.ClearCache();
        UserData.Clear();
        Assert.Equal(12345, UserData.Current.Money);
        Assert.Equal(77, UserData.Current.Gem);
        Assert.Equal(4, UserData.Current.BuildingLevel[3]);
        // The money is written while the decimal separator is a comma and read back under the
        // invariant culture. It must still read 1234.5, so the stored form cannot depend on the
        // current culture.
        var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        CultureInfo.CurrentCulture = comma;
        UserData.Current.Money = 1234.5;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        UserDataManager.ClearCache();
        Assert.Equal(1234.5, UserData.Current.Money);
    }

    [Fact]
    public void PlayChangesComeBackFromServerAfterLogout()
    {
        StartGame();
        var user = UserData.Current;
        string id = user.ID;
        user.Money = 54321;
        user.Rolls = 7;
        user.BuildingLevel[2] = 3;
        bool sent = false;
        // The data is pushed explicitly, and the test waits for the reply, so the server holds
        // 54321 money, 7 rolls and building 2 at level 3 before logout.
        UserController.Update(new pBase(), r => sent = true);
        Assert.True(Until(() => sent));
        Logout();
        // After logout the local profile is the fresh one, with 1000 money, so the later values
        // can only have come from the server.
        Assert.Equal(1000, UserData.Current.Money);
        SignIn(0);
        user = UserData.Current;
        Assert.Equal(id, user.ID);
        Assert.Equal(54321, user.Money);
        Assert.Equal(7, user.Rolls);
        Assert.Equal(3, user.BuildingLevel[2]);
        Assert.DoesNotContain("[error]", output.ToString());
    }

    [Fact]
    public void GuestLinksFacebookAndLinkingATakenIdSignsThatAccountIn()
    {
        StartGame();
        Logout();
        SignIn(2);
        string guest = UserData.Current.ID;
        OptionPopup.Instance.OnBtnFacebook();
        // Linking happens in the background. Until retries until the server has recorded fb-10001
        // against an existing account.
        Assert.True(Until(FacebookIdTaken));
        Assert.True(InMain());
        Assert.Equal(guest, UserData.Current.ID);
        Assert.Equal("fb-10001", UserData.Current.FacebookID);
        Assert.Equal(UserData.LOGIN_FACEBOOK, UserData.Current.LoginType);
        Logout();
        SignIn(2);
        Assert.NotEqual(guest, UserData.Current.ID);
        // A second guest linking the same Facebook ID is expected to reload through a LoadingPanel
        // and come back as the first guest's account.
        OptionPopup.Instance.OnBtnFacebook();
        Assert.True(Until(() => Host.FindAll<LoadingPanel>().Any()));
        Assert.True(Until(InMain));
        Assert.Equal(guest, UserData.Current.ID);
        Assert.Equal("fb-10001", UserData.Current.FacebookID);
        Assert.DoesNotContain("[error]", output.ToString());
    }

    [Fact]
    public void MoneyRaisesHighScoreRollsFloorAtZeroAndFirstReadIsCached()
    {
        var user = UserData.Current;
        user.Money = 12000;
        // Raising money lifts HighScore along with it, while lowering money to 500 leaves
        // HighScore at 12000.
        Assert.Equal(12000, user.HighScore);
        user.Money = 500;
        Assert.Equal(12000, user.HighScore);
        user.Rolls = -3;
        Assert.Equal(0, user.Rolls);
        Assert.Equal(5, UserDataManager.GetInt("key_test", 5));
        // The first GetInt stored its default of 5, so the later default of 9 is ignored.
        Assert.Equal(5, UserDataManager.GetInt("key_test", 9));
    }

    [Theory]
    [InlineData(UserData.LOGIN_GUEST, 0, UserData.LOGIN_GUEST)]
    [InlineData(UserData.LOGIN_GOOGLE, 0, UserData.LOGIN_GOOGLE)]
    [InlineData(0, UserData.LOGIN_GOOGLE, UserData.LOGIN_GOOGLE)]
    [InlineData(0, 0, 0)]
    public void SavedLoginTypeWinsOverLogout(int saved, int last, int expected)
    {
        UserData.Current.LoginType = saved;
        // A saved login type is taken first, and LastLogin only when nothing is saved. For
        // example, (0, GOOGLE) still gives GOOGLE, and (0, 0) leaves the sign-in buttons shown.
        typeof(UserData).GetProperty("LastLogin").SetValue(null, last);
        LoadingPanel.IsLogout = true;
        SceneManager.LoadScene(0);
        Assert.True(Until(() => InMain() || ButtonsShown()));
        // Playing one more second shows that the outcome stays put and that no late scene change
        // follows.
        Host.RunFor(1f);
        Assert.Equal(expected == 0, ButtonsShown());
        Assert.Equal(expected, InMain() ? UserData.Current.LoginType : 0);
        Assert.Equal(expected == UserData.LOGIN_GOOGLE, GooglePlayConnection.Instance.IsConnected);
    }

    [Fact]
    public void OfflineStartShowsMessageAndOkRetries()
    {
        Application.internetReachability = NetworkReachability.NotReachable;
        SceneManager.LoadScene(0);
        Host.RunFor(1f);
        var popup = MessagePopup.Instance;
        Assert.True(popup.Visible);
        Assert.Equal(GoogleDocsLocalization.Instance.Get("message_network_unreachable"), popup.txtMessage.text);
        // Pressing OK while still unreachable must leave the message up, since the retry fails
        // again.
        popup.OnBtnOK();
        Assert.True(popup.Visible);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        popup.OnBtnOK();
        Assert.True(Until(InMain));
    }
}
