/*
 * Drives the startup screen: it checks the server version, initialises Facebook, signs the user in
 * through Facebook, Google Play or as a guest, logs into the game server, and then loads the Main
 * scene while filling a progress bar. Each network step first checks reachability and, if offline,
 * shows a message whose callback retries the same step. Sign-in state is shared through UserData
 * and the loginType field, which every path sets before it calls Login. The static IsLogout flag
 * and onNotification event outlive this object; Awake clears the event and OnFBInit clears the
 * flag.
 */
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingPanel : MonoBehaviour
{
    public Slider barLoading;
    public GameObject buttons;
    public GameObject btnGoogle;
    public GameObject btnFacebook;
    public Text txtLoading;

    /// <summary>
    /// Guards AnimLoading so that the scene load starts at most once, even if the Login callback
    /// fires again.
    /// </summary>
    private bool isLoading;
    /// <summary>
    /// Sign-in method chosen by whichever path reaches Login; it is written to UserData both before
    /// and after the server login.
    /// </summary>
    private int loginType;

    /// <summary>
    /// When set, OnFBInit shows the sign-in buttons instead of connecting automatically, but only
    /// if no earlier branch applies. It is cleared at the end of every OnFBInit.
    /// </summary>
    public static bool IsLogout { get; set; }

    public delegate void EventHandler();
    /// <summary>
    /// Raised from the push notification callback after the payload has been stored in
    /// AppData.notification.
    /// </summary>
    public static event EventHandler onNotification;

    void Awake()
    {
        barLoading.value = 0.0f;
        buttons.SetActive(false);

        IgaworksManager.Init();

        // Drops any handlers left from an earlier scene, because a static event outlives this
        // object.
        onNotification = null;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    void Start()
    {
        // Starts the chain of version check, Facebook init and sign-in; every later step is driven
        // by callbacks.
        CheckVersion();
        btnFacebook.SetActive(false);
        IgaworksManager.StartSession();
        IgaworksManager.FirstTimeExperience("BI", string.Empty);
        IgaworksManager.Retention("BI", string.Empty);
        OneSignal.Init("YOUR_ONESIGNAL_APP_ID", "YOUR_GOOGLE_PROJECT_NUMBER", delegate(string message, Dictionary<string, object> additionalData, bool isActive)
        {
            AppData.notification = additionalData;
            if (onNotification != null)
            {
                onNotification();
            }
        });
        BillingManager.Instance.ResetCallback();
        DataManager.Reset();
    }

    void Update()
    {
        // Whole seconds modulo 4 cycle the label through zero to three dots, moving one step per
        // second.
        switch((int)Time.time % 4)
        {
        case 0:
            txtLoading.text = "Loading";
            break;
        case 1:
            txtLoading.text = "Loading.";
            break;
        case 2:
            txtLoading.text = "Loading..";
            break;
        case 3:
            txtLoading.text = "Loading...";
            break;
        }
    }

    void CheckVersion()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            MessagePopup.Show(GoogleDocsLocalization.Instance.Get("message_network_unreachable"), delegate
            {
                CheckVersion();
            });
            return;
        }

        UserController.Version(delegate(BaseProtocol response)
        {
            // Any server version other than the string "3" stops progress here: the message only
            // opens the download page, and Init is not called.
            if (response.Version != "3")
                MessagePopup.Show(GoogleDocsLocalization.Instance.Get("message_new_version"), delegate { Application.OpenURL("http://download.example/game"); });
            else
                Init();
        });
    }

    void Init()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            MessagePopup.Show(GoogleDocsLocalization.Instance.Get("message_network_unreachable"), delegate
            {
                Init();
            });
            return;
        }

        // FB.Init runs only once per app session; later visits go straight to OnFBInit.
        if (FB.IsInitialized == false)
            FB.Init(OnFBInit);
        else
            OnFBInit();
    }

    void OnFBInit()
    {
        FB.ActivateApp();

        // Order of checks: an existing Facebook session, then a saved guest login, then a saved or
        // last Google login, then the sign-in buttons after a logout, and otherwise an automatic
        // Google Play connection.
        if (FB.IsLoggedIn)
        {
            GetFacebookInfo();
        }
        else if (UserData.Current.LoginType == UserData.LOGIN_GUEST)
        {
            loginType = UserData.LOGIN_GUEST;
            UserData.Image = null;
            Login();
        }
        else if (UserData.Current.LoginType == UserData.LOGIN_GOOGLE || UserData.LastLogin == UserData.LOGIN_GOOGLE)
        {
            if (GooglePlayConnection.Instance.IsConnected)
            {
                UserData.Current.GoogleID = GooglePlayManager.Instance.player.playerId;
                UserData.Current.Name = GooglePlayManager.Instance.player.name;
                loginType = UserData.LOGIN_GOOGLE;
                Login();
            }
            else
            {
                // The handler is subscribed before Connect and removes itself on the first result.
                GooglePlayConnection.ActionConnectionResultReceived += OnGoogleConnectionResult;
                GooglePlayConnection.Instance.Connect();
            }
        }
        else if (IsLogout)
        {
            buttons.SetActive(true);
        }
        else
        {
            GPGSConnect();
        }
        IsLogout = false;
    }

    void GPGSConnect()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            MessagePopup.Show(GoogleDocsLocalization.Instance.Get("message_network_unreachable"), delegate
            {
                GPGSConnect();
            });
            return;
        }
        GooglePlayConnection.ActionConnectionResultReceived += OnGoogleConnectionResult;
        GooglePlayConnection.Instance.Connect();
    }

    void Login()
    {
        buttons.SetActive(false);
        // Set before the reachability check so that an offline retry keeps the chosen type.
        UserData.Current.LoginType = loginType;

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            MessagePopup.Show(GoogleDocsLocalization.Instance.Get("message_network_unreachable"), delegate
            {
                Login();
            });
            return;
        }

        UserController.Login(new pBase(), delegate(BaseProtocol response)
        {
            pBase data = response as pBase;
            // SetData loads the server's user record, and the login type is written again after
            // it.
            UserData.Current.SetData(data.User);
            UserData.Current.LoginType = loginType;

            // Clears the ID of the provider not in use and points the picture URL at the active
            // one; a guest login changes neither.
            switch (loginType)
            {
            case UserData.LOGIN_FACEBOOK:
                UserData.Current.GoogleID = string.Empty;
                UserData.Current.PictureURL = string.Format("http://graph.facebook.com/{0}/picture?type=square", UserData.Current.FacebookID);
                break;
            case UserData.LOGIN_GOOGLE:
                UserData.Current.FacebookID = string.Empty;
                UserData.Current.PictureURL = GooglePlayManager.Instance.player.iconImageUrl;
                break;
            }
            IgaworksManager.FirstTimeExperience("Login", string.Empty);
            IgaworksManager.Retention("Login", string.Empty);
            StartCoroutine(AnimLoading());
        });
    }

    public void OnBtnClicked(int index)
    {
        // Both provider IDs are cleared so that a manual choice does not carry an old identity
        // into Login.
        UserData.Current.FacebookID = string.Empty;
        UserData.Current.GoogleID = string.Empty;

        switch (index)
        {
        // Button index 0 is Google Play, 1 is Facebook and 2 is guest.
        case 0:
            UserData.Current.ID = string.Empty;
            if (GooglePlayConnection.Instance.IsConnected)
            {
                UserData.Current.GoogleID = GooglePlayManager.Instance.player.playerId;
                UserData.Current.Name = GooglePlayManager.Instance.player.name;
                loginType = UserData.LOGIN_GOOGLE;
                Login();
            }
            else
            {
                GooglePlayConnection.ActionConnectionResultReceived += OnGoogleConnectionResult;
                GooglePlayConnection.Instance.Connect();
            }
            break;
        case 1:
            UserData.Current.ID = string.Empty;
            List<string> permissions = new List<string>();
            permissions.Add("public_profile");
            permissions.Add("user_photos");
            permissions.Add("user_friends");
            FB.LogInWithReadPermissions(permissions, delegate (ILoginResult result)
            {
                UserData.Current.FacebookID = result.ResultDictionary["user_id"].ToString();
                GetFacebookInfo();
            });
            break;
        case 2:
            UserData.Current.Name = "Guest";
            loginType = UserData.LOGIN_GUEST;
            UserData.Image = null;
            Login();
            break;
        }
    }

    void OnGoogleConnectionResult(GooglePlayConnectionResult result)
    {
        // Unsubscribes first so that the handler runs only once per Connect call.
        GooglePlayConnection.ActionConnectionResultReceived -= OnGoogleConnectionResult;
        if (result.IsSuccess)
        {
            UserData.Current.GoogleID = GooglePlayManager.Instance.player.playerId;
            UserData.Current.Name = GooglePlayManager.Instance.player.name;
            UserData.Image = GooglePlayManager.Instance.player.image;
            // Login waits for the small photo event, and the loaded photo replaces the image set
            // just above.
            GooglePlayManager.Instance.player.SmallPhotoLoaded += delegate(Texture2D obj)
            {
                UserData.Image = obj;
                loginType = UserData.LOGIN_GOOGLE;
                Login();
            };
        }
        else
        {
            // A failed connection falls back to the manual sign-in buttons.
            buttons.SetActive(true);
        }
    }

    void GetFacebookInfo()
    {
        // Two Graph requests are sent. Only the profile request leads to Login, and only after the
        // picture has downloaded.
        FB.API("me?fields=name,locale", HttpMethod.GET, delegate(IGraphResult result_name)
        {
            UserData.Current.Name = result_name.ResultDictionary["name"].ToString();
            string locale = result_name.ResultDictionary["locale"].ToString().Replace("_", "-");
            // A locale such as en_US becomes en-US, and the two letters after the hyphen are
            // stored in lower case as us; other lengths leave Locale unchanged.
            if(locale.Length == 5)
            {
                UserData.Current.Locale = locale.Substring(3, 2).ToLower();
            }
            UserData.Current.FacebookID = result_name.ResultDictionary["id"].ToString();
            UserData.Current.PictureURL = string.Format("http://graph.facebook.com/{0}/picture?type=square", UserData.Current.FacebookID);
            loginType = UserData.LOGIN_FACEBOOK;

            ResourceCache.DownloadImage(UserData.Current.PictureURL, delegate (Texture2D texture)
            {
                UserData.Image = texture;
                Login();
            });
        });

        FB.API("me/friends", HttpMethod.GET, delegate(IGraphResult result_friends)
        {
            List<object> list;
            // Rebuilds the friend map with the user's own entry first, keyed by Facebook ID; list
            // entries without an id are skipped.
            if (Facebook.Unity.Utilities.TryGetValue(result_friends.ResultDictionary, "data", out list))
            {
                UserData.Current.Friends.Clear();
                UserData.Current.Friends.Add(UserData.Current.FacebookID, new pFriend(UserData.Current.ID, UserData.Current.FacebookID));

                for (int i = 0; i < list.Count; i++)
                {
                    IDictionary<string, object> data = list[i] as IDictionary<string, object>;
                    string value;
                    if (Facebook.Unity.Utilities.TryGetValue(data, "id", out value))
                    {
                        UserData.Current.Friends.Add(value, new pFriend(string.Empty, value));
                    }
                }
            }
        });
    }

    IEnumerator AnimLoading()
    {
        if (isLoading)
            yield break;
        isLoading = true;
        AsyncOperation loading = SceneManager.LoadSceneAsync("Main");
        // LoadSceneAsync reports progress only up to 0.9 until the scene activates, so the loop
        // stops there and then sets the bar to full.
        while (loading.progress < 0.9f)
        {
            yield return new WaitForEndOfFrame();
            barLoading.value = loading.progress;
        }
        barLoading.value = 1.0f;
    }
}
