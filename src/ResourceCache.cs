using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Downloads images once per URL and keeps them for the run.
/// </summary>
public class ResourceCache : SSingleton<ResourceCache>
{
    static Dictionary<string, Texture2D> images = new Dictionary<string, Texture2D>();

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// A cached URL answers at once; a failed download answers null.
    /// </summary>
    public static void DownloadImage(string url, Action<Texture2D> callback)
    {
        Texture2D texture;
        if (images.TryGetValue(url, out texture) && texture != null)
        {
            if (callback != null)
                callback(texture);
            return;
        }
        Instance.StartCoroutine(Download(url, callback));
    }

    static IEnumerator Download(string url, Action<Texture2D> callback)
    {
        WWW www = new WWW(url);
        yield return www;

        Texture2D texture = null;
        if (string.IsNullOrEmpty(www.error))
            images[url] = texture = www.texture;
        else
            Debug.LogWarning("Image download failed: " + url + " " + www.error);

        if (callback != null)
            callback(texture);
    }
}
