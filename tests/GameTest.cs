// What every test starts from: a fresh engine, a fresh server stand-in and the game's scenes from the example.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly GameServer.Server server = new GameServer.Server();
    protected readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected GameTest()
    {
        Host.Reset();
        Console.SetOut(output);
        // The game's and the SDKs' static state outlives a scene, as it outlives one in Unity: each test starts clean.
        foreach (Type type in new[] { typeof(AndroidInAppPurchaseManager), typeof(GooglePlayConnection), typeof(UserController) })
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                if (typeof(Delegate).IsAssignableFrom(f.FieldType))
                    f.SetValue(null, null);
        typeof(UserData).GetProperty("LastLogin").SetValue(null, 0);
        foreach (Type t in typeof(AdPopup).Assembly.GetTypes().Where(t => t.BaseType is { IsGenericType: true } b && b.GetGenericTypeDefinition() == typeof(BasePopup<>)))
            ((IList)t.BaseType.GetField("list", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        AndroidInAppPurchaseManager.SetPaying(false);
        FB.LogOut();
        LoadingPanel.IsLogout = false;
        UserData.Clear();
        UserDataManager.Reset();
        UserController.Clear();
        server.Start();
        Scenes.Register(server);
    }

    /// <summary>
    /// Loads the Loading scene and plays until the Main scene runs (the Google sign-in at start).
    /// </summary>
    protected void StartGame()
    {
        SceneManager.LoadScene(0);
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Main", 600f), output.ToString());
        Host.RunFor(0.2f);
    }

    protected bool Until(Func<bool> done)
    {
        return Host.RunUntil(done, 600f);
    }

    public void Dispose()
    {
        Host.Reset();
        Console.SetOut(console);
        server.Stop();
    }
}
