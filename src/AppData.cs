using System.Collections.Generic;

public static class AppData
{
    public enum ePlatform { Play_Store, AppStore }

    public static ePlatform Platform = ePlatform.Play_Store;

    /// <summary>
    /// Extra data of the last push notification.
    /// </summary>
    public static Dictionary<string, object> notification;
}
