// Stand-in for the AdMob rewarded video (GoogleMobileAds.Api): no ad is filled, so a load waits and
// IsLoaded stays false, unless a test sets RewardBasedVideoAd.TestRewarded.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class RewardBasedVideoAd
    {
        // Test hook: null = no fill (loads never complete); true = an ad loads and is watched to
        // the end (rewarded); false = an ad loads and is closed early (no reward).
        public static bool? TestRewarded;

        public static RewardBasedVideoAd Instance { get; private set; } = new RewardBasedVideoAd();

        // Test hook: a fresh ad object (no handlers, nothing requested) and no fill.
        public static void TestReset()
        {
            Instance = new RewardBasedVideoAd();
            TestRewarded = null;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        bool requested;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            requested = true;
            if (TestRewarded.HasValue)
                EngineLoop.NextFrame(() => OnAdLoaded?.Invoke(this, EventArgs.Empty));
        }

        public bool IsLoaded()
        {
            return requested && TestRewarded.HasValue;
        }

        public void Show()
        {
            if (!IsLoaded())
                return;
            bool rewarded = TestRewarded.Value;
            requested = false;
            EngineLoop.NextFrame(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                OnAdStarted?.Invoke(this, EventArgs.Empty);
                if (rewarded)
                    OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
