using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void SignInWithGoogleAtStartReachesMain()
    {
        StartGame();
        Assert.Equal(UserData.LOGIN_GOOGLE, UserData.Current.LoginType);
        Assert.Equal("g-20001", UserData.Current.GoogleID);
        Assert.NotEmpty(UserData.Current.ID);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }
}
