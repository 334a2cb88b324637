/*
 * Ad operations over Google Mobile Ads types: callers hand in handlers for an interstitial's
 * opening and a rewarded video's opening, reward and closing, and can ask whether each ad is
 * loaded.
 */
using GoogleMobileAds.Api;
using System;

public interface IAdvertisements {
    void Initialize();
    void InitializeInterstitialAdCallbacks(EventHandler<EventArgs> callbackAdOpened);
    void InitializeRewardVideoCallbacks(EventHandler<EventArgs> callbackAdOpened,
                                        EventHandler<Reward> callbackGrantReward,
                                        EventHandler<EventArgs> callbackAdClosed);
    void ShowInterstitial();
    void ShowRewardVideo();
    bool IsInterstitialAdLoaded();
    bool IsRewardedAdLoaded();
}
