// Stand-in of the Google Mobile Ads plugin for Unity: banner and interstitial ads that load at once and keep whether they are shown.
using System;

// The events the scripts subscribe to but that an always-loading stand-in never raises.
#pragma warning disable CS0067

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Bottom }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class AdRequest
    {
        public const string TestDeviceSimulator = "SIMULATOR";

        public class Builder
        {
            /// <summary>
            /// Each builder method ignores its argument, and Build gives an empty request.
            /// </summary>
            public Builder AddTestDevice(string deviceId) { return this; }
            public Builder AddKeyword(string keyword) { return this; }
            public Builder TagForChildDirectedTreatment(bool tag) { return this; }
            public Builder AddExtra(string key, string value) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView
    {
        bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public bool IsShown { get; private set; }

        /// <summary>
        /// The unit id, size and position are ignored.
        /// </summary>
        public BannerView(string unitId, AdSize size, AdPosition position) { }

        public void LoadAd(AdRequest request)
        {
            // IsShown stays false until Show is called, whereas the plugin displays a banner as
            // soon as it loads.
            loaded = true;
            if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return loaded; }
        public void Show() { IsShown = true; }
        public void Hide() { IsShown = false; }
        public void Destroy() { loaded = false; IsShown = false; }
    }

    public class InterstitialAd
    {
        readonly string unitId;
        bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public bool IsShown { get; private set; }
        public int ShowCount { get; private set; }

        public InterstitialAd(string unitId) { this.unitId = unitId; }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return loaded; }

        // Shown once per load, as a full-screen ad is: it opens, then closes at once.
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            ShowCount++;
            IsShown = true;
            Console.WriteLine("Ads: interstitial " + unitId + " shown");
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            IsShown = false;
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }

        public void Hide() { IsShown = false; }
        public void Destroy() { loaded = false; IsShown = false; }
    }
}
