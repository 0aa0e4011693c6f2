// Plain stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): there is no ad network
// here, so every LoadAd ends in OnAdFailedToLoad, unless a test's own call to
// InterstitialAd.AllowAdsToLoad lets ads load; then Show opens the ad, LeaveShownAd taps it and
// CloseShownAd closes it.
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api.Mediation;

namespace GoogleMobileAds.Api
{
    public class MobileAds { public static void Initialize(string appId) { UnityEngine.Debug.Log("MobileAds.Initialize " + appId); } }

    public class AdFailedToLoadEventArgs : EventArgs { public string Message { get; set; } }

    public class AdRequest
    {
        internal AdRequest() { }
        public class Builder
        {
            public HashSet<string> Keywords { get; } = new HashSet<string>();
            public List<string> TestDevices { get; } = new List<string>();
            public Builder AddKeyword(string k) { Keywords.Add(k); return this; }
            public Builder AddTestDevice(string d) { TestDevices.Add(d); return this; }
            public Builder AddMediationExtras(MediationExtras e) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public class InterstitialAd
    {
        static bool adsLoad;
        static InterstitialAd shown;
        static InterstitialAd() { UnityEngine.UnityHost.OnReset += () => { adsLoad = false; shown = null; }; }
        /// <summary>A test's own call: from now on ads load.</summary>
        public static void AllowAdsToLoad(bool allow) { adsLoad = allow; }
        /// <summary>Closes the ad on screen, as the player would.</summary>
        public static void CloseShownAd() { var s = shown; shown = null; s?.OnAdClosed?.Invoke(s, EventArgs.Empty); }
        /// <summary>The player taps the ad on screen and leaves for its page; the ad stays shown.</summary>
        public static void LeaveShownAd() { shown?.OnAdLeavingApplication?.Invoke(shown, EventArgs.Empty); }

        readonly string unitId;
        bool loaded;
        public InterstitialAd(string adUnitId) { unitId = adUnitId; }
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public void LoadAd(AdRequest request)
        {
            if (adsLoad) { loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); }
            else OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill: no ad network here" });
        }
        public void Show() { if (!loaded) return; shown = this; OnAdOpening?.Invoke(this, EventArgs.Empty); }
        public void Destroy() { loaded = false; if (shown == this) shown = null; }
    }
}

namespace GoogleMobileAds.Api.Mediation
{
    public abstract class MediationExtras { }
}

namespace GoogleMobileAds.Api.Mediation.Vungle
{
    public class VungleInterstitialMediationExtras : MediationExtras
    {
        public void SetAllPlacements(string[] placements) { }
    }
}
