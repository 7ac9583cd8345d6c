/*
 * Keeps a game clock in seconds that starts from the last saved value, is replaced by a number
 * fetched from a time server, and advances by one each real second. Each tick saves the time,
 * fires timer handlers, adds to the user's play time and reports play-time milestones to
 * analytics. Sync callbacks run either once after a successful fetch or after every fetch, and
 * pausing clears the synced state so that resuming fetches again. Static helpers split and format
 * seconds and turn epoch seconds into dates.
 */
using System;
using System.Collections;
using UnityEngine;

public class TimeManager : SSingleton<TimeManager>
{
    public delegate void EventHandler(long time);
    
    public enum TimeFormat
    {
        HM,
        HMS,
        MS,
        Date,
        DateTime,
        Cooltime,
    }
    
    [HideInInspector]
    public string timeServer = "http://time.example";

    public static int BonusInterval = 1000000;
    public static int EventInterval = 1000000;

    public bool IsSynced { get; private set; }
    const string KEY_BONUS_TIME       = "bonus_time";
    const string KEY_EVENT_TIME       = "event_time";
    const string KEY_LAST_PLAYED_TIME = "last_played_time";
    
    float delay;
    
    event EventHandler Timer;
    event EventHandler afterSync;
    event EventHandler afterEverySync;
    
    public void AddTimerHandler(EventHandler timer)
    {
        if (timer != null) Timer += timer;
    }
    public void RemoveTimerHandler(EventHandler timer)
    {
        if (timer != null) Timer -= timer;
    }
    /// <summary>
    /// Runs at once if the clock is already synced; otherwise it is queued until the next
    /// successful fetch, which fires it a single time.
    /// </summary>
    public void AfterSync(EventHandler sync)
    {
        if (IsSynced) sync(CurrentTime);
        else          afterSync += sync;
    }
    /// <summary>
    /// Unlike AfterSync, the handler is kept and runs on every successful fetch, plus once now if
    /// the clock is already synced.
    /// </summary>
    public void AfterEverySync(EventHandler sync)
    {
        if (IsSynced) sync(CurrentTime);
        afterEverySync += sync;
    }

    public static long   CurrentTime    { get; private set; }
    public static long   PausedTime     { get; private set; }
    /// <summary>
    /// A bonus is due once at least BonusInterval seconds have passed since BonusTime; the event
    /// check uses a strict greater-than instead.
    /// </summary>
    public static bool   IsBonus        { get { return CurrentTime - BonusTime >= BonusInterval; } }
    public static bool   IsEvent        { get { return CurrentTime - EventTime >  EventInterval; } }

    void Awake()
    {
        IsSynced = false;
        // Starts from the persisted time, so the clock keeps moving before the first fetch
        // succeeds.
        CurrentTime = LastPlayedTime;
    }
    void Start()
    {
        SyncTime();
    }
    void Update()
    {
        delay -= Time.deltaTime;
        
        if (delay <= 0)
        {
            CurrentTime++;
            LastPlayedTime = CurrentTime;
            // Adding 1 rather than setting it keeps the fractional remainder, so ticks average one
            // per second. After a 3-second frame, delay stays negative and the following frames
            // tick once each until it catches up.
            delay += 1f;
            
            if (Timer != null) Timer(CurrentTime);
            UserData.Current.PlayTime += 1;

            long time = UserData.Current.PlayTime;

            // Milestones are in seconds: up to 1200 both calls run, while 1500 to 3600 send only
            // retention. For example, 300 seconds gives the label Play_5minutes.
            if (time == 60 || time == 180 || time == 300 || time == 600 || time == 900 || time == 1200)
            {
                IgaworksManager.FirstTimeExperience("Play_" + string.Format("{0:N0}minutes", UserData.Current.PlayTime / 60), string.Empty);
                IgaworksManager.Retention("Play_" + string.Format("{0:N0}minutes", UserData.Current.PlayTime / 60), string.Empty);
            }
            else if (time == 1500 || time == 1800 || time == 2400 || time == 3000 || time == 3600)
            {
                IgaworksManager.Retention("Play_" + string.Format("{0:N0}minutes", UserData.Current.PlayTime / 60), string.Empty);
            }
        }
    }
	public void OnApplicationPause(bool paused)
	{
		// Both paths clear IsSynced, so AfterSync handlers added from here on wait for a fresh
		// fetch.
		if (paused)
		{
            PausedTime  = CurrentTime;
            IsSynced    = false;
		}
		else
		{
            // 일시 정지 후 다시 시작시 동기화 재시도
            IsSynced = false;
            SyncTime();
		}
	}
    
    public void SyncTime()
    {
        StartCoroutine(Sync());
    }
    IEnumerator Sync()
    {
        WWW www = new WWW(timeServer);
        yield return www;
            
            long time;
            // A response that is not a number ends the coroutine with nothing changed and no
            // callbacks run.
            if (long.TryParse(www.text, out time) == false) yield break;
            CurrentTime = time;
            
            if (IsSynced == false)
            {
                IsSynced = true;
                if (afterSync != null)
                {
                    afterSync(CurrentTime);
                    afterSync = null;
                }
            }
        if (afterEverySync != null) afterEverySync(CurrentTime);
        
        // Zero means the value was never stored. The bonus starts out already due, while the event
        // time is set a third of the interval back, so the event becomes due after about two
        // thirds of EventInterval more seconds.
        if (BonusTime == 0) BonusTime = CurrentTime - BonusInterval;
        if (EventTime == 0) EventTime = CurrentTime - EventInterval / 3;
        LastPlayedTime = CurrentTime;
        
        Debug.Log(www.text);
    }
    
    public static int GetHour(long time)
    {
        // Returns total hours, not wrapped at 24: 90061 seconds gives 25.
        return (int)(time / 3600);
    }
    public static int GetMinute(long time, bool over = false)
    {
        // For 3725 seconds, the minute of the hour is 2, and with over set the total is 62.
        return over ? (int)time / 60 : (int)(time / 60) % 60;
    }
    public static int GetSecond(long time)
    {
        return (int)time % 60;
    }
    public static string CurrentTimeString()
    {
        return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
    }

    public static string ToString(long time)
    {
        return ToString(time, TimeFormat.DateTime, false);
    }
    public static string ToString(long time, TimeFormat type)
    {
        return ToString(time, type, false);
    }
    public static string ToString(long time, TimeFormat type, bool local)
    {
        switch (type)
        {
            case TimeFormat.HM:
                return string.Format("{0:00}:{1:00}",
                                     GetHour(time),
                                     GetMinute(time));
            case TimeFormat.HMS:
                return string.Format("{0:00}:{1:00}:{2:00}",
                                     GetHour(time),
                                     GetMinute(time),
                                     GetSecond(time));
            case TimeFormat.Date:
                // Converts seconds since the Unix epoch to a DateTime; local shifts it to the
                // device's time zone.
                DateTime dt = new DateTime(new DateTime(1970, 1, 1).Ticks + time * TimeSpan.TicksPerSecond);    // time(Sec) to ticks
                if (local) dt = dt.ToLocalTime();
                return dt.ToString("yyyy-MM-dd");
            case TimeFormat.DateTime:
                dt = new DateTime(new DateTime(1970, 1, 1).Ticks + time * TimeSpan.TicksPerSecond);             // time(Sec) to ticks
                if (local) dt = dt.ToLocalTime();
                return dt.ToString("yyyy-MM-dd HH:mm:ss");
            case TimeFormat.MS:
                return string.Format("{0:00}:{1:00}",
                                     GetMinute(time), 
                                     GetSecond(time));
            // Shows only the largest nonzero unit: 3725 gives 1h, and a value of 10 hours or more
            // gets a trailing space. Zero or negative input falls through to the plain number.
            case TimeFormat.Cooltime:
                int h = GetHour(time);
                int m = GetMinute(time);
                int s = GetSecond(time);
                if      (h > 0) return StringUtil.AppendFormat(h < 10 ? "{0}h" : "{0}h ", h);
                else if (m > 0) return StringUtil.AppendFormat(m < 10 ? "{0}m" : "{0}m ", m);
                else if (s > 0) return StringUtil.AppendFormat(                "{0}s", s);
                break;
        }
        return time.ToString();
    }
    public static string ToString(float time, TimeFormat type)
    {
        // 3725.4 gives 01:02:05 and 125 gives 02:05. Under a minute, the whole seconds are shown,
        // and below one second, one decimal.
        if (type == TimeFormat.Cooltime)
        {
            long t = (long)time;
            
            int h = GetHour(t);
            int m = GetMinute(t);
            int s = GetSecond(t);
            
            if      (h > 0) return string.Format("{0:00}:{1:00}:{2:00}", h, m, s);
            else if (m > 0) return string.Format("{0:00}:{1:00}",        m, s);
            else if (s > 0) return time.ToString("N0");
            else            return time.ToString("N1");
        }
        return time.ToString();
    }
    public static int GetDate(long time, bool local)
    {
        DateTime dt = new DateTime(new DateTime(1970, 1, 1).Ticks + time * TimeSpan.TicksPerSecond);    // time(Sec) to ticks
        if (local) dt = dt.ToLocalTime();
        // Returns the day as an eight-digit yyyyMMdd number, so days compare as integers.
        return int.Parse(dt.ToString("yyyyMMdd"));
    }
    public static int AddDate(long time, bool local, int days)
    {
        DateTime dt = new DateTime(new DateTime(1970, 1, 1).Ticks + time * TimeSpan.TicksPerSecond);    // time(Sec) to ticks
        if (local) dt = dt.ToLocalTime();
        // Days are added after the optional local conversion, so the day boundary follows the
        // chosen zone.
        return int.Parse(dt.AddDays(days).ToString("yyyyMMdd"));
    }

    public static long BonusTime
    {
        // Persisted values default to 0, which Sync treats as unset.
        get { return UserDataManager.GetLong(KEY_BONUS_TIME, 0); }
        set { UserDataManager.SetLong(KEY_BONUS_TIME, value); }
    }
    public static long EventTime
    {
        get { return UserDataManager.GetLong(KEY_EVENT_TIME, 0); }
        set { UserDataManager.SetLong(KEY_EVENT_TIME, value); }
    }
    public static long LastPlayedTime
    {
        get { return UserDataManager.GetLong(KEY_LAST_PLAYED_TIME, 0); }
        set { UserDataManager.SetLong(KEY_LAST_PLAYED_TIME, value); }
    }
    
    public void Clear()
    {
        // Drops every handler but leaves IsSynced and the clock unchanged.
        Timer = null;
        afterSync = null;
        afterEverySync = null;
    }
    
    // Epoch time
    public static int Now
    {
        get
        {
            // Reads from the device clock, not from the synced CurrentTime.
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return (int)(DateTime.UtcNow - epoch).TotalSeconds;
        }
    }
    
}
