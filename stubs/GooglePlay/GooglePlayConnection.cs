// Stand-in for the Google Play Games sign-in of the Android Native plugin: one local account.
using System;
using UnityEngine;

public class GooglePlayConnectionResult
{
    public bool IsSuccess;
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

    public bool IsConnected { get; private set; }

    public void Connect()
    {
        Host.NextFrame(() =>
        {
            // Sign-in always succeeds on the next frame, whereas real Google Play sign-in can fail
            // or be cancelled by the player.
            IsConnected = true;
            if (ActionConnectionResultReceived != null)
                ActionConnectionResultReceived(new GooglePlayConnectionResult { IsSuccess = true });
        });
    }

    public void Disconnect()
    {
        IsConnected = false;
    }
}

public class GooglePlayerTemplate
{
    public string playerId = "g-20001";
    public string name = "Google Player";
    public string iconImageUrl = string.Empty;
    public Texture2D image = new Texture2D();

    public event Action<Texture2D> SmallPhotoLoaded
    {
        add { Host.NextFrame(() => value(image)); }
        remove { }
    }
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
    public GooglePlayerTemplate player = new GooglePlayerTemplate();
}
