// Stand-in for the game's Google AdMob wrapper: ads load and report back on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdMob : MonoBehaviour
{
    readonly HashSet<int> interstitials = new HashSet<int>();

    public bool IsVideoLoaded { get; private set; }
    public bool IsVideoLoading { get; private set; }

    public void LoadVideo()
    {
        IsVideoLoading = true;
        Host.NextFrame(() =>
        {
            IsVideoLoading = false;
            IsVideoLoaded = true;
        });
    }

    public void ShowVideo(Action<bool> callback)
    {
        bool shown = IsVideoLoaded;
        IsVideoLoaded = false;
        if (shown)
            Console.WriteLine("[ad] video");
        Host.NextFrame(() =>
        {
            if (callback != null)
                callback(shown);
        });
    }

    public void LoadInterstitial(int slot)
    {
        Host.NextFrame(() => interstitials.Add(slot));
    }

    public bool InterstitialIsLoaded(int slot)
    {
        return interstitials.Contains(slot);
    }

    public void ShowInterstitial(int slot, Action callback)
    {
        interstitials.Remove(slot);
        Console.WriteLine("[ad] interstitial " + slot);
        Host.NextFrame(() =>
        {
            if (callback != null)
                callback();
        });
    }
}
