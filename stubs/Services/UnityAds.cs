// Stand-in of the Unity Ads helper (UnityEngine.Advertisements.UnityAdsHelper): always ready, and every ad is watched to the end.
using System;

namespace UnityEngine.Advertisements
{
    public static class UnityAdsHelper
    {
        public static bool IsReady(string zone) { return true; }

        public static void ShowAd(string zone, Action onFinish, Action onSkip, Action onFail)
        {
            Console.WriteLine("Ads: video " + zone + " watched");
            if (onFinish != null) onFinish();
        }
    }
}
