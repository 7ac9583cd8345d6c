// Stand-in for the Facebook Unity SDK: one local account and its two friends.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public enum HttpMethod { GET }

    public interface ILoginResult
    {
        IDictionary<string, object> ResultDictionary { get; }
        bool Cancelled { get; }
    }

    public interface IGraphResult
    {
        IDictionary<string, object> ResultDictionary { get; }
    }

    class Result : ILoginResult, IGraphResult
    {
        public IDictionary<string, object> ResultDictionary { get; set; }
        /// <summary>
        /// Always false here; in the SDK it is true when the player backs out of the login dialog.
        /// </summary>
        public bool Cancelled { get { return false; } }
    }

    public static class FB
    {
        const string Id = "fb-10001";

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        public static void Init(Action callback)
        {
            Host.NextFrame(() =>
            {
                IsInitialized = true;
                if (callback != null)
                    callback();
            });
        }

        /// <summary>
        /// Does nothing here; the SDK logs an app activation event.
        /// </summary>
        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
        {
            // The permissions are ignored and no dialog is shown, unlike the SDK, which asks the
            // player to grant them.
            Answer(callback, new Dictionary<string, object> { { "user_id", Id } }, true);
        }

        public static void API(string query, HttpMethod method, Action<IGraphResult> callback)
        {
            var d = new Dictionary<string, object>();
            if (query.StartsWith("me/friends"))
                d["data"] = new List<object> { Friend("fb-10002", "Friend One"), Friend("fb-10003", "Friend Two") };
            else if (query.StartsWith("me"))
            {
                d["name"] = "Local Player";
                d["locale"] = "en_US";
                d["id"] = Id;
            }
            Answer(callback, d, false);
        }

        public static void LogOut()
        {
            IsLoggedIn = false;
        }

        static Dictionary<string, object> Friend(string id, string name)
        {
            return new Dictionary<string, object> { { "id", id }, { "name", name } };
        }

        static void Answer<T>(Action<T> callback, Dictionary<string, object> d, bool login) where T : class
        {
            Host.NextFrame(() =>
            {
                if (login)
                    IsLoggedIn = true;
                if (callback != null)
                    callback(new Result { ResultDictionary = d } as T);
            });
        }
    }

    public static class Utilities
    {
        public static bool TryGetValue<T>(IDictionary<string, object> dictionary, string key, out T value)
        {
            object o;
            if (dictionary != null && dictionary.TryGetValue(key, out o) && o is T)
            {
                value = (T)o;
                return true;
            }
            value = default(T);
            return false;
        }
    }
}
