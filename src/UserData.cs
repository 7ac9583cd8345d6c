/*
 * Keeps the player's profile and game progress in one lazily created UserData instance. Each
 * property reads and writes through UserDataManager under a fixed key, so the object holds almost
 * no values itself. The constructor registers the keys that Serialize packs into a JSON string of
 * raw stored values, and Deserialize writes such a string back. SetData rebuilds storage from a
 * server pUser record. The Google and Facebook login flows gather a profile and then call
 * CheckExist, which either updates the new account or resets everything through GoToLoading and
 * reloads scene 0.
 */
using ANMiniJSON;
using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UserData
{
    /// <summary>
    /// Default for both Rolls and RollsMax when the getter falls back to its default.
    /// </summary>
    public const int RollMaxBase = 50;

    /// <summary>
    /// Backing field for Current: null before the first access and again after Clear.
    /// </summary>
    private static UserData current = null;

    /// <summary>
    /// Indexed by UPGRADE_PLAYER and UPGRADE_DICE; the constructor registers one key for each index
    /// from 0 to UPGRADE_COUNT - 1.
    /// </summary>
    public UserDataManager._Int UpgradeLevel = new UserDataManager._Int(KEY_UPGRADE_LEVEL, 0);

    public OnIntValueChanged onLevelChanged;
    public delegate void OnIntValueChanged(int value);

    #region Variables

    /// <summary>
    /// Every value is found by these exact strings, so changing one makes reads miss data already
    /// stored under the old string.
    /// </summary>
    private const string KEY_INITIALIZED = "key_user_initialized";
    private const string KEY_ID = "key_user_id";
    private const string KEY_SESSION = "key_user_session";
    private const string KEY_NAME = "key_user_name";
    private const string KEY_LOGIN_TYPE = "key_guest";
    /// <summary>
    /// These codes are stored in LoginType and copied to LastLogin; LOGIN_NONE (0) is also the
    /// getter's default.
    /// </summary>
    public const int LOGIN_NONE = 0;
    public const int LOGIN_GUEST = 1;
    public const int LOGIN_FACEBOOK = 2;
    public const int LOGIN_GOOGLE = 3;

    /// <summary>
    /// Storage keys that Serialize includes. ID, Session, Name, LoginType, FacebookID, GoogleID,
    /// Locale, Money, Gem, Fame and Music are never added, so they stay out of the JSON and SetData
    /// sets most of them from the pUser fields.
    /// </summary>
    private List<string> keys = new List<string>();

    private const string KEY_FACEBOOK_ID = "key_user_facebook_id";
    private const string KEY_GOOGLE_ID = "key_user_google_id";
    private const string KEY_LOCALE = "key_user_locale";
    public const string KEY_MONEY = "key_user_money";
    public const string KEY_HIGH_SCORE = "key_user_high_score";
    public const string KEY_GEM = "key_user_gem";
    public const string KEY_FAME = "key_user_fame";
    public const string KEY_ROLLS = "key_user_rolls";
    public const string KEY_DO_ROLL = "key_user_do_roll";
    public const string KEY_ROLLS_MAX = "key_user_rolls_max";
    public const string KEY_ROLLS_TIME = "key_user_rolls_time";
    public const string KEY_ROLLS_INTERVAL = "key_user_rolls_interval";
    private const string KEY_DAILY_TIME = "key_daily_time";
    private const string KEY_PVP_ALLIN_TIME = "key_pvp_allin_time";
    public const string KEY_RANKING = "key_user_ranking";
    public const string KEY_PVP_TOTAL = "key_user_pvp_total";

    /// <summary>
    /// Keyed by Facebook ID and rebuilt by the friends request in GetFacebookInfo.
    /// </summary>
    public Dictionary<string, pFriend> Friends = new Dictionary<string, pFriend>();

    public const string KEY_PVP_WIN = "key_user_pvp";
    public const string KEY_PVP_RATE = "key_user_pvp_rate";
    public const string KEY_LEAGUE = "key_user_league";

    public string PictureURL = string.Empty;

    public const int UPGRADE_PLAYER = 0;
    public const int UPGRADE_DICE = 1;
    public const int UPGRADE_COUNT = 2;
    /// <summary>
    /// The {0:00} slot takes a two-digit index when formatted with string.Format, e.g. 1 becomes
    /// "01".
    /// </summary>
    public const string KEY_UPGRADE_LEVEL = "key_user_upgrade_level_{0:00}";
    /// <summary>
    /// Static, so the downloaded profile texture survives Clear and the next Current instance.
    /// </summary>
    public static Texture2D Image;

    private const string KEY_TUTORIAL = "key_user_tutorial";
    /// <summary>
    /// Tutorial step indices run from 0 to 8 in a non-sequential order; TUTORIAL_COUNT (9) sets how
    /// many Tutorials keys the constructor registers.
    /// </summary>
    public const int TUTORIAL_DICE = 0;
    public const int TUTORIAL_DICE_BUTTON = 6;
    public const int TUTORIAL_DICE_UPGRADE_BUTTON = 5;
    public const int TUTORIAL_CAR = 1;
    public const int TUTORIAL_CAR_BUTTON = 2;
    public const int TUTORIAL_CAR_PROFILE = 3;
    public const int TUTORIAL_CAR_UPGRADE_BUTTON = 4;
    public const int TUTORIAL_FIRST_DAILY = 7;
    public const int TUTORIAL_BUILDING_INCOME = 8;
    public const int TUTORIAL_COUNT = 9;
    private const string KEY_TUTORIALS = "key_user_tutorials_{0:00}";
    public UserDataManager._Bool Tutorials = new UserDataManager._Bool(KEY_TUTORIALS, false);
    public const string KEY_BUILDING_COUNT = "key_user_building_count";
    public const string KEY_BUILDING_FLOOR = "key_user_building_floor{0:00}";
    /// <summary>
    /// The constructor registers indices 0 through 30 inclusive for BuildingFloor, BuildingLevel
    /// and BuildingIncome, which is 31 keys each.
    /// </summary>
    public UserDataManager._Int BuildingFloor = new UserDataManager._Int(KEY_BUILDING_FLOOR, 0);
    public const string KEY_BUILDING_LEVEL = "key_user_building_level{0:00}";
    public UserDataManager._Int BuildingLevel = new UserDataManager._Int(KEY_BUILDING_LEVEL, 0);
    public const string KEY_BUILDING_INCOME = "key_user_building_income{0:00}";
    public UserDataManager._Long BuildingIncome = new UserDataManager._Long(KEY_BUILDING_INCOME, 0);
    public const string KEY_MISSION = "key_user_mission_{0:00}";
    /// <summary>
    /// Mission and MissionComplete are registered for indices 0 through 29 only.
    /// </summary>
    public UserDataManager._Int Mission = new UserDataManager._Int(KEY_MISSION, 0);
    public const string KEY_MISSION_COMPLETE = "key_user_mission_complete_{0:00}";
    public UserDataManager._Int MissionComplete = new UserDataManager._Int(KEY_MISSION_COMPLETE, 0);
    private const string KEY_PUSH_ID_ROLLS = "key_user_push_rolls";
    private const string KEY_PUSH_ID_DAILY = "key_user_push_daily";

    private const string KEY_FREE_ROLLS_BONUS_TIME = "key_user_free_rolls_time";
    private const string KEY_FREE_ROLLS_COUNT = "key_user_free_rolls_count";

    public const string KEY_SPINS = "key_user_spins";
    private const string KEY_BOUGHT_TICKET_30DAYS = "key_user_bought_ticket_30days";
    private const string KEY_BOUGHT_TICKET_30DAYS_EXPIRE = "key_user_bought_ticket_30days_expire";

    private const string KEY_TICKET_30DAYS_LOGIN = "key_user_ticket_30days_login";

    public const string KEY_SHARE = "key_share";
    public const string KEY_SHARE_RECORD = "key_share_record";
    public const string KEY_REVIEW = "key_review";
    private const string KEY_MUSIC = "key_music";
    private const string KEY_PUSH_MESSAGE = "key_push_message";

    private const string KEY_MISSION_DAILY_5MIN_DATE = "key_mission_daily_5min_date";
    private const string KEY_MISSION_DAILY_5MIN = "key_mission_daily_5min";

    private const string KEY_AD_BONUS_GEM_TIME = "key_ad_bonus_gem_time";

    private const string KEY_PLAY_TIME = "play_time";


    private const string KEY_PVP_AD_COUNT = "key_pvp_ad_count";
    private const string KEY_PVP_GEM_COUNT = "key_pvp_gem_count";
    private const string KEY_ROLL_AD_COUNT = "key_roll_ad_count";
    private const string KEY_ROLL5_AD_COUNT = "key_roll5_ad_count";
    private const string KEY_PVP_INTER_COUNT = "key_pvp_inter_count";
    private const string KEY_INTERSTITIAL_COUNT = "key_interstitial_count";

    #endregion Variables

    #region Accessor
    /// <summary>
    /// Builds the instance on first access and stores the Initialized flag if it is not yet set. It
    /// returns the same instance until Clear drops it.
    /// </summary>
    public static UserData Current
    {
        get
        {
            if (current == null)
            {
                current = new UserData();
                if (!current.Initialized)
                    current.Initialized = true;
            }
            return current;
        }
    }

    public bool Initialized
    {
        get { return UserDataManager.GetBool(KEY_INITIALIZED, false); }
        set { UserDataManager.SetBool(KEY_INITIALIZED, value); }
    }

    /// <summary>
    /// Getters here read UserDataManager on every access and pass their second argument as the
    /// default, so writes take effect through storage, not through this object.
    /// </summary>
    public string ID
    {
        get { return UserDataManager.GetString(KEY_ID, string.Empty); }
        set { UserDataManager.SetString(KEY_ID, value); }
    }
    public long Session
    {
        get { return UserDataManager.GetLong(KEY_SESSION, 0); }
        set { UserDataManager.SetLong(KEY_SESSION, value); }
    }
    public string Name
    {
        // Falls back to "Guest" until a name has been stored.
        get { return UserDataManager.GetString(KEY_NAME, "Guest"); }
        set { UserDataManager.SetString(KEY_NAME, value); }
    }
    public int LoginType
    {
        get { return UserDataManager.GetInt(KEY_LOGIN_TYPE, LOGIN_NONE); }
        set { UserDataManager.SetInt(KEY_LOGIN_TYPE, value); }
    }
    /// <summary>
    /// Static login code set by CheckExist and reset by Logout; unlike the stored LoginType it is
    /// not a persisted key.
    /// </summary>
    public static int LastLogin { get; private set; }
    public string FacebookID
    {
        get { return UserDataManager.GetString(KEY_FACEBOOK_ID, string.Empty); }
        set { UserDataManager.SetString(KEY_FACEBOOK_ID, value); }
    }
    public string GoogleID
    {
        get { return UserDataManager.GetString(KEY_GOOGLE_ID, string.Empty); }
        set { UserDataManager.SetString(KEY_GOOGLE_ID, value); }
    }
    public string Locale
    {
        get { return UserDataManager.GetString(KEY_LOCALE, string.Empty); }
        set { UserDataManager.SetString(KEY_LOCALE, value); }
    }
    /// <summary>
    /// Defaults to 1000. The setter raises HighScore before storing the money: with HighScore
    /// 10000, Money = 12500 first sets HighScore to 12500.
    /// </summary>
    public double Money
    {
        get { return UserDataManager.GetDouble(KEY_MONEY, 1000); }
        set
        {
            if (HighScore < value)
                HighScore = value;
            UserDataManager.SetDouble(KEY_MONEY, value);
        }
    }
    public double HighScore
    {
        // The 10000 default means Money only moves HighScore once it exceeds 10000.
        get { return UserDataManager.GetDouble(KEY_HIGH_SCORE, 10000); }
        set { UserDataManager.SetDouble(KEY_HIGH_SCORE, value); }
    }
    public int Gem
    {
        get { return UserDataManager.GetInt(KEY_GEM, 0); }
        set { UserDataManager.SetInt(KEY_GEM, value); }
    }
    public int Fame
    {
        get { return UserDataManager.GetInt(KEY_FAME, 0); }
        set { UserDataManager.SetInt(KEY_FAME, value); }
    }
    /// <summary>
    /// Negative values are stored as 0, e.g. Rolls = -3 stores 0. No upper limit is enforced
    /// against RollsMax.
    /// </summary>
    public int Rolls
    {
        get { return UserDataManager.GetInt(KEY_ROLLS, RollMaxBase); }
        set
        {
            if (value < 0)
                UserDataManager.SetInt(KEY_ROLLS, 0);
            else
                UserDataManager.SetInt(KEY_ROLLS, value);
        }
    }
    public int DoRoll
    {
        get { return UserDataManager.GetInt(KEY_DO_ROLL, 0); }
        set { UserDataManager.SetInt(KEY_DO_ROLL, value); }
    }
    public int RollsMax
    {
        get { return UserDataManager.GetInt(KEY_ROLLS_MAX, RollMaxBase); }
        set { UserDataManager.SetInt(KEY_ROLLS_MAX, value); }
    }
    public long RollsTime
    {
        get { return UserDataManager.GetLong(KEY_ROLLS_TIME, 0); }
        set { UserDataManager.SetLong(KEY_ROLLS_TIME, value); }
    }
    public int RollsInterval
    {
        // Defaults to 3600 when nothing is stored.
        get { return UserDataManager.GetInt(KEY_ROLLS_INTERVAL, 3600); }
        set { UserDataManager.SetInt(KEY_ROLLS_INTERVAL, value); }
    }
    public long DailyTime
    {
        get { return UserDataManager.GetLong(KEY_DAILY_TIME, 0); }
        set { UserDataManager.SetLong(KEY_DAILY_TIME, value); }
    }
    public long PVPAllInTime
    {
        get { return UserDataManager.GetLong(KEY_PVP_ALLIN_TIME, 0); }
        set { UserDataManager.SetLong(KEY_PVP_ALLIN_TIME, value); }
    }
    public int Ranking
    {
        get { return UserDataManager.GetInt(KEY_RANKING, 0); }
        set { UserDataManager.SetInt(KEY_RANKING, value); }
    }
    public int PVPTotal
    {
        get { return UserDataManager.GetInt(KEY_PVP_TOTAL, 0); }
        set { UserDataManager.SetInt(KEY_PVP_TOTAL, value); }
    }
    public int PVPWin
    {
        get { return UserDataManager.GetInt(KEY_PVP_WIN, 0); }
        set { UserDataManager.SetInt(KEY_PVP_WIN, value); }
    }
    public float PVPRate
    {
        // Defaults to 0.5 when nothing is stored.
        get { return UserDataManager.GetFloat(KEY_PVP_RATE, 0.5f); }
        set { UserDataManager.SetFloat(KEY_PVP_RATE, value); }
    }
    public int League
    {
        get { return UserDataManager.GetInt(KEY_LEAGUE, 0); }
        set { UserDataManager.SetInt(KEY_LEAGUE, value); }
    }
    public int Tutorial
    {
        // -1 is the default, below every TUTORIAL_ index.
        get { return UserDataManager.GetInt(KEY_TUTORIAL, -1); }
        set { UserDataManager.SetInt(KEY_TUTORIAL, value); }
    }
    public int BuildingCount
    {
        get { return UserDataManager.GetInt(KEY_BUILDING_COUNT, 0); }
        set { UserDataManager.SetInt(KEY_BUILDING_COUNT, value); }
    }
    public int PushIdRolls
    {
        // Both push IDs default to -1. Only PushIdRolls is registered for Serialize.
        get { return UserDataManager.GetInt(KEY_PUSH_ID_ROLLS, -1); }
        set { UserDataManager.SetInt(KEY_PUSH_ID_ROLLS, value); }
    }
    public int PushIdDaily
    {
        get { return UserDataManager.GetInt(KEY_PUSH_ID_DAILY, -1); }
        set { UserDataManager.SetInt(KEY_PUSH_ID_DAILY, value); }
    }

    public long FreeRollsBonusTime
    {
        get { return UserDataManager.GetLong(KEY_FREE_ROLLS_BONUS_TIME, 0); }
        set { UserDataManager.SetLong(KEY_FREE_ROLLS_BONUS_TIME, value); }
    }
    public int FreeRollsBonusCount
    {
        get { return UserDataManager.GetInt(KEY_FREE_ROLLS_COUNT, 0); }
        set { UserDataManager.SetInt(KEY_FREE_ROLLS_COUNT, value); }
    }

    public int Spins
    {
        get { return UserDataManager.GetInt(KEY_SPINS, 0); }
        set { UserDataManager.SetInt(KEY_SPINS, value); }
    }
    public int BoughtTicket30Days
    {
        get { return UserDataManager.GetInt(KEY_BOUGHT_TICKET_30DAYS, 0); }
        set { UserDataManager.SetInt(KEY_BOUGHT_TICKET_30DAYS, value); }
    }
    public int BoughtTicket30DaysExpire
    {
        get { return UserDataManager.GetInt(KEY_BOUGHT_TICKET_30DAYS_EXPIRE, 0); }
        set { UserDataManager.SetInt(KEY_BOUGHT_TICKET_30DAYS_EXPIRE, value); }
    }

    public int Ticket30DaysLogin
    {
        get { return UserDataManager.GetInt(KEY_TICKET_30DAYS_LOGIN, 0); }
        set { UserDataManager.SetInt(KEY_TICKET_30DAYS_LOGIN, value); }
    }

    public int Share
    {
        get { return UserDataManager.GetInt(KEY_SHARE, 0); }
        set { UserDataManager.SetInt(KEY_SHARE, value); }
    }
    public int ShareRecord
    {
        get { return UserDataManager.GetInt(KEY_SHARE_RECORD, 0); }
        set { UserDataManager.SetInt(KEY_SHARE_RECORD, value); }
    }
    public int Review
    {
        get { return UserDataManager.GetInt(KEY_REVIEW, 0); }
        set { UserDataManager.SetInt(KEY_REVIEW, value); }
    }

    public bool Music
    {
        // Music and PushMessage default to true. Only PushMessage is registered for Serialize.
        get { return UserDataManager.GetBool(KEY_MUSIC, true); }
        set { UserDataManager.SetBool(KEY_MUSIC, value); }
    }
    public bool PushMessage
    {
        get { return UserDataManager.GetBool(KEY_PUSH_MESSAGE, true); }
        set { UserDataManager.SetBool(KEY_PUSH_MESSAGE, value); }
    }

    public int MissionDaily5MinDate
    {
        get { return UserDataManager.GetInt(KEY_MISSION_DAILY_5MIN_DATE, 0); }
        set { UserDataManager.SetInt(KEY_MISSION_DAILY_5MIN_DATE, value); }
    }
    public int MissionDaily5Min
    {
        get { return UserDataManager.GetInt(KEY_MISSION_DAILY_5MIN, 0); }
        set { UserDataManager.SetInt(KEY_MISSION_DAILY_5MIN, value); }
    }

    public long AdBonusGemTime
    {
        get { return UserDataManager.GetLong(KEY_AD_BONUS_GEM_TIME, 0); }
        set { UserDataManager.SetLong(KEY_AD_BONUS_GEM_TIME, value); }
    }

    public long PlayTime
    {
        get { return UserDataManager.GetLong(KEY_PLAY_TIME, 0); }
        set { UserDataManager.SetLong(KEY_PLAY_TIME, value); }
    }

    public int PvpAdCount
    {
        get { return UserDataManager.GetInt(KEY_PVP_AD_COUNT, 0); }
        set { UserDataManager.SetInt(KEY_PVP_AD_COUNT, value); }
    }

    public int PvpGemCount
    {
        get { return UserDataManager.GetInt(KEY_PVP_GEM_COUNT, 0); }
        set { UserDataManager.SetInt(KEY_PVP_GEM_COUNT, value); }
    }

    public int RollAdCount
    {
        get { return UserDataManager.GetInt(KEY_ROLL_AD_COUNT, 0); }
        set { UserDataManager.SetInt(KEY_ROLL_AD_COUNT, value); }
    }

    public int Roll5AdCount
    {
        get { return UserDataManager.GetInt(KEY_ROLL5_AD_COUNT, 0); }
        set { UserDataManager.SetInt(KEY_ROLL5_AD_COUNT, value); }
    }

    public int PvpInterCount
    {
        get { return UserDataManager.GetInt(KEY_PVP_INTER_COUNT, 0); }
        set { UserDataManager.SetInt(KEY_PVP_INTER_COUNT, value); }
    }

    public int InterstitialCount
    {
        get { return UserDataManager.GetInt(KEY_INTERSTITIAL_COUNT, 0); }
        set { UserDataManager.SetInt(KEY_INTERSTITIAL_COUNT, value); }
    }

    #endregion Accessor


    /// <summary>
    /// Expands the indexed patterns into concrete keys: 2 upgrade, 93 building (31 each for floor,
    /// level and income), 60 mission and 9 tutorial keys, alongside the plain keys. A key left out
    /// here is never written by Serialize.
    /// </summary>
    public UserData()
    {
        keys.Add(KEY_INITIALIZED);
        keys.Add(KEY_HIGH_SCORE);
        keys.Add(KEY_ROLLS);
        keys.Add(KEY_DO_ROLL);
        keys.Add(KEY_ROLLS_MAX);
        keys.Add(KEY_ROLLS_TIME);
        keys.Add(KEY_ROLLS_INTERVAL);
        keys.Add(KEY_DAILY_TIME);
        keys.Add(KEY_PVP_TOTAL);
        keys.Add(KEY_PVP_WIN);
        keys.Add(KEY_PVP_RATE);
        keys.Add(KEY_PVP_ALLIN_TIME);
        keys.Add(KEY_LEAGUE);
        for (int i = 0; i < UPGRADE_COUNT; i++)
            keys.Add(UpgradeLevel.GetKey(i));
        keys.Add(KEY_TUTORIAL);
        keys.Add(KEY_BUILDING_COUNT);
        for (int i = 0; i <= 30; i++)
        {
            keys.Add(BuildingFloor.GetKey(i));
            keys.Add(BuildingLevel.GetKey(i));
            keys.Add(BuildingIncome.GetKey(i));
        }
        for (int i = 0; i < 30; i++)
        {
            keys.Add(Mission.GetKey(i));
            keys.Add(MissionComplete.GetKey(i));
        }
        keys.Add(KEY_PUSH_ID_ROLLS);
        keys.Add(KEY_FREE_ROLLS_BONUS_TIME);
        keys.Add(KEY_FREE_ROLLS_COUNT);
        keys.Add(KEY_SPINS);

        keys.Add(KEY_BOUGHT_TICKET_30DAYS);
        keys.Add(KEY_BOUGHT_TICKET_30DAYS_EXPIRE);

        keys.Add(KEY_TICKET_30DAYS_LOGIN);
        keys.Add(KEY_SHARE);
        keys.Add(KEY_SHARE_RECORD);
        keys.Add(KEY_REVIEW);

        keys.Add(KEY_PUSH_MESSAGE);
        for (int i = 0; i < TUTORIAL_COUNT; i++)
            keys.Add(Tutorials.GetKey(i));
        keys.Add(KEY_MISSION_DAILY_5MIN_DATE);
        keys.Add(KEY_MISSION_DAILY_5MIN);

        keys.Add(KEY_AD_BONUS_GEM_TIME);

        keys.Add(KEY_PLAY_TIME);

        keys.Add(KEY_PVP_AD_COUNT);
        keys.Add(KEY_PVP_GEM_COUNT);
        keys.Add(KEY_ROLL_AD_COUNT);
        keys.Add(KEY_ROLL5_AD_COUNT);
        keys.Add(KEY_PVP_INTER_COUNT);
        keys.Add(KEY_INTERSTITIAL_COUNT);
    }

    #region Set Data
    /// <summary>
    /// Ignored while LoadingPanel.IsLogout is set. Otherwise storage is reset first so the fields
    /// written next are not wiped. The server fields are applied next, and last the JSON in
    /// user.Data overwrites any registered key it holds, Rolls included. An empty Data string keeps
    /// the plain server values.
    /// </summary>
    public void SetData(pUser user)
    {
        if (LoadingPanel.IsLogout)
            return;

        UserDataManager.Reset();

        Name = user.Name;
        ID = user.UserID;
        Locale = user.Locale;
        Session = user.Session;

        FacebookID = user.FacebookID;
        GoogleID = user.GoogleID;
        // A server value of 0 becomes 1000. Through the Money setter this can also lift HighScore.
        Money = user.Money == 0 ? 1000 : user.Money;
        Gem = user.Gem;
        Rolls = user.Roll;
        Fame = user.Fame;

        if (user.Data.Length > 0)
            Deserialize(user.Data);

        UserDataManager.ClearCache();
    }
    /// <summary>
    /// Drops only the instance; stored values stay, and the next Current builds a fresh object over
    /// them.
    /// </summary>
    public static void Clear()
    {
        current = null;
    }
    #endregion Set Data

    #region Serialize & Deserialize

    /// <summary>
    /// Serialize this instance.
    /// </summary>
    public string Serialize()
    {
        // Iterates the registered keys and reads each raw stored string, skipping empty ones so
        // that absent keys leave no entry in the JSON object.
        Dictionary<string, string> Dictionary = new Dictionary<string, string>();

        int length = keys.Count;
        for (var i = 0; i < length; i++)
        {
            string key = keys[i];
            string value = SecurityPlayerPrefs.GetRawValue(key);

            if (value.Length > 0)
                Dictionary.Add(key, value);
        }
        return Json.Serialize(Dictionary);
    }

    /// <summary>
    /// Deserialize the specified text.
    /// </summary>
    /// <param name="text">Text.</param>
    public void Deserialize(string text)
    {
        // Expects a JSON object whose values are all strings, as Serialize produces; a number or
        // nested value fails the string cast.
        var dict = (Dictionary<string, object>)Json.Deserialize(text);

        Dictionary<string, object>.Enumerator enumer = dict.GetEnumerator();
        while (enumer.MoveNext())
            SecurityPlayerPrefs.SetRawValue(enumer.Current.Key, (string)enumer.Current.Value);
    }
    #endregion Serialize & Deserialize

    public void Logout ()
    {
        // Signs out only of the provider that matches the stored LoginType and is still connected.
        if(LoginType == LOGIN_FACEBOOK && FB.IsLoggedIn)
            FB.LogOut();        // 로그아웃 시 Facebook 로그아웃
        else if (LoginType == LOGIN_GOOGLE && SA_Singleton<GooglePlayConnection>.Instance.IsConnected)
            SA_Singleton<GooglePlayConnection>.Instance.Disconnect();
        // Stores LOGIN_NONE in LoginType, then copies the same 0 to LastLogin.
        LastLogin = LoginType = LOGIN_NONE;
        GoToLoading();
    }

    /// <summary>
    /// Clears the ID through the current field before Clear drops the instance. It then sets
    /// IsLogout so SetData ignores server data, resets storage, timers and the controller, and
    /// reloads scene index 0.
    /// </summary>
    private void GoToLoading()
    {
        current.ID = string.Empty;
        LoadingPanel.IsLogout = true;

        Clear();
        UserDataManager.Reset();
        TimeManager.Instance.Clear();
        UserController.Clear();

        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Index 0 starts Google sign-in and 1 starts Facebook; any other index does nothing.
    /// </summary>
    public void Login(int index)
    {
        switch (index)
        {
            case 0: // Google
                // Subscribes before Connect so the result cannot be missed; the handler removes
                // itself when it runs.
                GooglePlayConnection.ActionConnectionResultReceived += OnGoogleConnectionResult;
                SA_Singleton<GooglePlayConnection>.Instance.Connect();
                break;
            case 1: // Facebook 
                var permission = new List<string>();
                permission.Add("public_profile");
                permission.Add("user_photos");
                permission.Add("user_location");
                permission.Add("user_friends");
                // A cancelled login changes nothing. Otherwise it records the login type and the
                // user_id from the result, starts the profile requests, closes open popups and
                // drops any Google connection.
                FB.LogInWithReadPermissions(permission, result =>
                    {
                        if (!result.Cancelled)
                        {
                            LoginType = LOGIN_FACEBOOK;
                            FacebookID = result.ResultDictionary["user_id"].ToString();
                            GetFacebookInfo();
                            if (OptionPopup.Instance.Visible)
                                OptionPopup.Instance.OnBtnCancel();
                            if (SA_Singleton<GooglePlayConnection>.Instance.IsConnected)
                                SA_Singleton<GooglePlayConnection>.Instance.Disconnect();
                            if (MissionPopup.Instance.Visible)
                                MissionPopup.Instance.OnBtnCancel();
                        }
                    });
                break;
        }
    }

    /// <summary>
    /// Sends two independent Graph API requests whose callbacks may finish in either order. The
    /// friends list is keyed by whatever FacebookID holds when its reply arrives.
    /// </summary>
    private void GetFacebookInfo()
    {
        FB.API("me?fields=name,locale", HttpMethod.GET, result_name =>
        {
            // A failed profile request keeps the profile as it was; the existence check goes on with the login's ID.
            string name;
            if (!Facebook.Unity.Utilities.TryGetValue(result_name.ResultDictionary, "name", out name))
            {
                CheckExist(LOGIN_FACEBOOK, FacebookID);
                return;
            }
            Name = name;
            // "en_US" becomes "en-US", which has length 5, so Substring(3, 2) gives "US" and
            // Locale stores "us". Any other length leaves Locale unchanged.
            string locale = result_name.ResultDictionary["locale"].ToString().Replace("_", "-");
            if (locale.Length == 5)
                Locale = locale.Substring(3, 2).ToLower();
            FacebookID = result_name.ResultDictionary["id"].ToString();

            // The picture URL is built from the ID the profile request just stored.
            Current.PictureURL = string.Format("http://graph.facebook.com/{0}/picture?type=square", Current.FacebookID);
            LoginType = LOGIN_FACEBOOK;
            // The texture arrives asynchronously; CheckExist below does not wait for it.
            ResourceCache.DownloadImage(Current.PictureURL, texture =>
            {
                Image = texture;
                GamePanel.Instance.imgProfile.texture = texture;
            });
            // With a profile, the existence check starts only after it has arrived, with the ID
            // returned by the Graph API.
            CheckExist(LOGIN_FACEBOOK, FacebookID);
        });
        FB.API("me/friends", HttpMethod.GET, result_friends =>
        {
            List<object> objs;
            if (Facebook.Unity.Utilities.TryGetValue(result_friends.ResultDictionary, "data", out objs))
            {
                // Rebuilt from scratch. The user's own entry comes first with the stored ID, then
                // one entry per friend with an empty user ID; friends without an id are skipped.
                Current.Friends.Clear();
                Current.Friends.Add(Current.FacebookID, new pFriend(Current.ID, Current.FacebookID));
                for (int i = 0; i < objs.Count; ++i)
                {
                    string value;
                    if (Facebook.Unity.Utilities.TryGetValue(objs[i] as Dictionary<string, object>, "id", out value))
                        Current.Friends.Add(value, new pFriend(string.Empty, value));
                }
            }
        });
    }

    /// <summary>
    /// The handler unsubscribes first. A failed connection changes nothing else.
    /// </summary>
    private void OnGoogleConnectionResult(GooglePlayConnectionResult result)
    {
        GooglePlayConnection.ActionConnectionResultReceived -= OnGoogleConnectionResult;
        if (result.IsSuccess)
        {
            GoogleID = SA_Singleton<GooglePlayManager>.Instance.player.playerId;
            Name = SA_Singleton<GooglePlayManager>.Instance.player.name;
            PictureURL = SA_Singleton<GooglePlayManager>.Instance.player.iconImageUrl;
            // LoginType and the existence check wait until the small photo has loaded, so a photo
            // that never loads leaves the login unfinished.
            SA_Singleton<GooglePlayManager>.Instance.player.SmallPhotoLoaded += (obj) =>
            {
                GamePanel.Instance.imgProfile.texture = Image = obj;
                LoginType = LOGIN_GOOGLE;
                CheckExist(LOGIN_GOOGLE, SA_Singleton<GooglePlayManager>.Instance.player.playerId);
            };
            if (OptionPopup.Instance.Visible)
                OptionPopup.Instance.OnBtnCancel();
        }
    }

    /// <summary>
    /// Records the login type in LastLogin and in the request, then asks the server about this ID.
    /// A new account is sent an empty update with no callback, while an existing one goes through
    /// GoToLoading and reloads.
    /// </summary>
    private void CheckExist(int loginType, string userID)
    {
        pCheckExist proto = new pCheckExist();
        LastLogin = proto.LoginType = loginType;
        proto.UserID = userID;
        UserController.CheckExist(proto, response =>
        {
            var result = response as pCheckExist;
            if (result.IsNew)
                UserController.Update(new pBase(), null);
            else
                GoToLoading();
        });
    }
}
