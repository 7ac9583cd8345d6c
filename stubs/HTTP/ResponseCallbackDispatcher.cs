// Stand-in for UnityHTTP's ResponseCallbackDispatcher: runs finished requests' callbacks on the main thread.
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace HTTP
{
    public class ResponseCallbackDispatcher : MonoBehaviour
    {
        public static ResponseCallbackDispatcher Singleton;

        readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

        internal static ResponseCallbackDispatcher Init()
        {
            if (Singleton == null)
            {
                var go = new GameObject("ResponseCallbackDispatcher");
                Singleton = go.AddComponent<ResponseCallbackDispatcher>();
                DontDestroyOnLoad(go);
            }
            return Singleton;
        }

        internal void Enqueue(Action callback)
        {
            queue.Enqueue(callback);
        }

        void Update()
        {
            Action callback;
            while (queue.TryDequeue(out callback))
                callback();
        }
    }
}
