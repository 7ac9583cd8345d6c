// Stand-in for the OneSignal push SDK: keeps the handler; DeliverPush hands a push to it.
using System;
using System.Collections.Generic;

public static class OneSignal
{
    static Action<string, Dictionary<string, object>, bool> handler;

    public static void Init(string appId, string googleProjectNumber, Action<string, Dictionary<string, object>, bool> notificationHandler)
    {
        handler = notificationHandler;
    }

    public static void DeliverPush(string message, Dictionary<string, object> additionalData, bool isActive)
    {
        if (handler != null)
            handler(message, additionalData, isActive);
    }
}
