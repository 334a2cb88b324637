// Stand-in for the Google Mobile Ads plugin (GoogleMobileAds.Api): loads succeed at once, Show prints and raises the events.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api {
    public static class MobileAds {
        /// <summary>
        /// Does nothing here, while the real call starts the SDK; the app id is ignored.
        /// </summary>
        public static void Initialize(string appId) {
        }
    }

    public class AdRequest {
        private AdRequest() {
        }

        public class Builder {
            public AdRequest Build() {
                return new AdRequest();
            }
        }
    }

    public class Reward : EventArgs {
    }

    public class InterstitialAd {
        private bool loaded;

        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        /// <summary>
        /// The ad unit id is ignored, so any id loads here.
        /// </summary>
        public InterstitialAd(string adUnitId) {
        }

        public void LoadAd(AdRequest request) {
            loaded = true;
        }

        public bool IsLoaded() {
            return loaded;
        }

        public void Show() {
            if (!loaded) {
                return;
            }
            Debug.Log("Ads: interstitial ad shows");
            // An ad shows once; it needs a new load before it can show again.
            loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            // Closed follows opening at once, where the real ad waits until the player dismisses
            // it.
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy() {
            loaded = false;
        }
    }

    public class RewardBasedVideoAd {
        private static RewardBasedVideoAd instance;

        private bool loaded;

        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        static RewardBasedVideoAd() {
            World.NewProcess += () => instance = null;
        }

        private RewardBasedVideoAd() {
        }

        public static RewardBasedVideoAd Instance {
            get {
                if (instance == null) {
                    instance = new RewardBasedVideoAd();
                }
                return instance;
            }
        }

        public void LoadAd(AdRequest request, string adUnitId) {
            loaded = true;
        }

        public bool IsLoaded() {
            return loaded;
        }

        public void Show() {
            if (!loaded) {
                return;
            }
            Debug.Log("Ads: rewarded video shows");
            loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            // The stand-in viewer always watches to the end, so the reward is always paid.
            OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
