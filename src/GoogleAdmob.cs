/*
 * Loads and shows interstitial and rewarded-video ads through the Google Mobile Ads API as the
 * IAdvertisements implementation. Initialize must run first, because it fetches the rewarded-video
 * object that the other rewarded methods use. Interstitials are skipped while GameControl reports
 * no-ads as active; each one is destroyed on close and a new one is requested. The rewarded video
 * reloads after every close, and the show and is-loaded methods request a fresh load whenever
 * nothing is ready.
 */
using GoogleMobileAds.Api;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GoogleAdmob : IAdvertisements {
    private InterstitialAd interstitialAd;
    private RewardBasedVideoAd rewardBasedVideo;
    private EventHandler<EventArgs> callbackInterstitialAdOpened;
    public void Initialize() {
        string appId = "YOUR_ADMOB_APP_ID";
        MobileAds.Initialize(appId);

        rewardBasedVideo = RewardBasedVideoAd.Instance;
        RequestInterstitial();
        RequestRewardedVideo();
    }
    private void RequestInterstitial() {
        if (!GameControl.gameControl.IsNoAdsActive()) {
            string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";

            // An ad that hasn't loaded yet is replaced, so it is destroyed first.
            if (interstitialAd != null) {
                interstitialAd.Destroy();
            }
            interstitialAd = new InterstitialAd(adUnitId);

            AdRequest request = new AdRequest.Builder().Build();
            interstitialAd.LoadAd(request);

            // Handlers go on each new ad object, so the caller's opening callback carries over to
            // later ads. If no callback was stored yet, += null adds nothing.
            interstitialAd.OnAdClosed += HandleOnInterstitialAdClosed;
            interstitialAd.OnAdOpening += callbackInterstitialAdOpened;
        }
    }

    /// <summary>
    /// Stored for ads requested later and also attached to the current ad, if there is one.
    /// </summary>
    public void InitializeInterstitialAdCallbacks(EventHandler<EventArgs> callbackAdOpened) {
        callbackInterstitialAdOpened = callbackAdOpened;
        if(interstitialAd != null) {
            interstitialAd.OnAdOpening += callbackInterstitialAdOpened;
        }
    }
    /// <summary>
    /// Each interstitial is shown at most once, and closing it starts the request for the next one.
    /// </summary>
    private void HandleOnInterstitialAdClosed(object sender, EventArgs args) {
        interstitialAd.Destroy();
        interstitialAd = null;
        RequestInterstitial();
    }
    /// <summary>
    /// When nothing is ready, this call only starts a request and shows nothing, so the caller has
    /// to try again later.
    /// </summary>
    public void ShowInterstitial() {
        if (interstitialAd != null && interstitialAd.IsLoaded() && !GameControl.gameControl.IsNoAdsActive()) {
            interstitialAd.Show();
        } else {
            RequestInterstitial();
        }
    }

    private void RequestRewardedVideo() {
        string adUnitId = "YOUR_REWARDED_AD_UNIT_ID";
        AdRequest request = new AdRequest.Builder().Build();
        rewardBasedVideo.LoadAd(request, adUnitId);
    }
    public void InitializeRewardVideoCallbacks(EventHandler<EventArgs> callbackAdOpened,
                                                    EventHandler<Reward> callbackGrantReward,
                                                    EventHandler<EventArgs> callbackAdClosed) {
        rewardBasedVideo.OnAdOpening += callbackAdOpened;
        rewardBasedVideo.OnAdRewarded += callbackGrantReward;
        rewardBasedVideo.OnAdClosed += callbackAdClosed;
        // Added after the caller's closed callback, so the reload is requested after that callback
        // has run.
        rewardBasedVideo.OnAdClosed += HandleOnRewardedVideoAdClosed;
    }

    private void HandleOnRewardedVideoAdClosed(object sender, EventArgs args) {
        RequestRewardedVideo();
    }
    public void ShowRewardVideo() {
        if (rewardBasedVideo.IsLoaded()) {
            rewardBasedVideo.Show();
        } else {
            RequestRewardedVideo();
        }
    }
    /// <summary>
    /// Starts a request when no ad is ready, then returns the state as it stands. Because loading
    /// finishes later, this can return false just after requesting.
    /// </summary>
    public bool IsInterstitialAdLoaded() {
        if (interstitialAd == null || !interstitialAd.IsLoaded()) {
            RequestInterstitial();
        }
        return interstitialAd != null && interstitialAd.IsLoaded();
    }

    public bool IsRewardedAdLoaded() {
        if (!rewardBasedVideo.IsLoaded()) {
            RequestRewardedVideo();
        }
        return rewardBasedVideo.IsLoaded();
    }
}
