/*
 * Checks start-up and push delivery: StartGame signs in with Google and should reach the scene at
 * build index 1 with both a Google ID and a user ID set.
 */
using System.Collections.Generic;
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

    [Fact]
    public void PushIsKeptInAppDataAndRaised()
    {
        StartGame();
        int raised = 0;
        LoadingPanel.onNotification += () => raised++;
        var data = new Dictionary<string, object> { { "reward", "rolls" } };
        // The stored notification is the same dictionary instance, and the handler fires exactly
        // once.
        OneSignal.DeliverPush("Your rolls are full", data, false);
        Assert.Same(data, AppData.notification);
        Assert.Equal(1, raised);
    }
}
