// Stand-in for the publisher's SDK ads: rewarded ads have none ready and report not watched (only a
// test's own call may have one ready and watched); every location is ready, and one that is shown
// closes at once.
using System;
using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale
{
    public enum ApplicationLocation { SceneTransitions, Interstitial, MoreApps, ForParents }
}

namespace TabTale.Publishing
{
    public class LocationResult
    {
        internal LocationResult(ApplicationLocation location) { this.location = location; }

        public ApplicationLocation location { get; private set; }
    }

    public class LocationClosedSignal : Signal<LocationResult> { }

    public class RequestAppShelfSignal : Signal { }

    public class RequestInterstitialSignal : Signal { }

    /// <summary>Dispatched when rewarded-ad readiness changes (only a test's ad changes it here).</summary>
    public class RewardedAdReadySignal : Signal<bool> { }

    public interface ILocationManager
    {
        bool IsReady(ApplicationLocation location);

        void Show(ApplicationLocation location);
    }

    /// <summary>Every location (interstitials, scene transitions, the app shelf, the parents'
    /// page) counts as loaded. Show (also asked through RequestAppShelfSignal and
    /// RequestInterstitialSignal) closes the location at once with LocationClosedSignal.</summary>
    public class LocationManager : ILocationManager
    {
        RequestAppShelfSignal m_AppShelfSignal;
        RequestInterstitialSignal m_InterstitialSignal;

        [Inject]
        internal LocationClosedSignal locationClosedSignal { get; set; }

        [Inject]
        internal RequestAppShelfSignal requestAppShelfSignal
        {
            get { return m_AppShelfSignal; }
            set
            {
                m_AppShelfSignal?.RemoveListener(ShowAppShelf);
                m_AppShelfSignal = value;
                m_AppShelfSignal?.AddListener(ShowAppShelf);
            }
        }

        [Inject]
        internal RequestInterstitialSignal requestInterstitialSignal
        {
            get { return m_InterstitialSignal; }
            set
            {
                m_InterstitialSignal?.RemoveListener(ShowInterstitial);
                m_InterstitialSignal = value;
                m_InterstitialSignal?.AddListener(ShowInterstitial);
            }
        }

        public bool IsReady(ApplicationLocation location) { return true; }

        public void Show(ApplicationLocation location)
        {
            Debug.Log("Location " + location + ": shown and closed");
            locationClosedSignal?.Dispatch(new LocationResult(location));
        }

        void ShowAppShelf() { Show(ApplicationLocation.MoreApps); }

        void ShowInterstitial() { Show(ApplicationLocation.Interstitial); }
    }

    public interface IRewardedAds
    {
        bool IsAdReady();

        /// <summary>Asks for an ad; onClosed gets whether it was watched to the end.</summary>
        void ShowAd(Action<bool> onClosed);
    }

    /// <summary>No ad is ready but the ones a test queued (CompleteNextTestAd); readiness changes
    /// are told with RewardedAdReadySignal.</summary>
    public class RewardedAds : IRewardedAds
    {
        int m_TestAdsWatched;

        [Inject]
        internal RewardedAdReadySignal rewardedAdReadySignal { get; set; }

        public bool IsAdReady() { return m_TestAdsWatched > 0; }

        public void ShowAd(Action<bool> onClosed)
        {
            bool watched = m_TestAdsWatched > 0;
            if (watched) m_TestAdsWatched--;
            Debug.Log(watched ? "Rewarded ad: test ad watched" : "Rewarded ad: none ready, not watched");
            if (watched && m_TestAdsWatched == 0) rewardedAdReadySignal?.Dispatch(false);
            onClosed?.Invoke(watched);
        }

        /// <summary>For tests only: an ad is ready, and the next show request reports it watched.</summary>
        public void CompleteNextTestAd()
        {
            m_TestAdsWatched++;
            if (m_TestAdsWatched == 1) rewardedAdReadySignal?.Dispatch(true);
        }
    }
}
