/*
 * Runs the ad managers through the game loop and checks their result callbacks and the lines
 * written to the captured console. An interstitial calls back 0 straight after Init and 1 once two
 * seconds have run. A reward video with no Google unit falls back to a Unity Ads video. The Google
 * banner shows only after a request.
 */
using Stubs;
using UnityEngine;
using Xunit;

public class AdTests : GameTest
{
    [Fact]
    public void InterstitialCallsBackZeroWhenNoneCanBeShownAndOneWhenShown()
    {
        int? result = null;
        Host.LoadScene(0);
        Host.Step(1);
        AdManager.instance.Init();
        AdManager.instance.ShowInterstitial(r => result = r);
        // Asserted without stepping the host, so the 0 came back before ShowInterstitial returned.
        Assert.Equal(0, result);

        Host.Run(2);
        result = null;
        AdManager.instance.ShowInterstitial(r => result = r);
        Host.Run(0.5f);
        Assert.Equal(1, result);
        Assert.Contains("InterstitialAd.Show YOUR_ADMOB_INTERSTITIAL_UNIT_ID", Output.ToString());
    }

    [Fact]
    public void RewardVideoFallsBackToUnityAdsWhenGoogleHasNoAdUnit()
    {
        int? result = null;
        StartGame();
        AdManager.instance.ShowRewardVideo(AdManager.AdsType.GameEndSkip, r => result = r);
        Host.Run(1);

        Assert.Equal(1, result);
        Assert.Contains("HandleRewardBasedVideoFailedToLoad", Output.ToString());
        Assert.Contains("Advertisement.Show video", Output.ToString());
    }

    [Fact]
    public void GoogleBannerShowsOnceLoadedAndHidesAndShowsOnRequest()
    {
        Host.LoadScene(0);
        Host.Step(1);
        GoogleAdmob.instance.ShowBanner(true);
        Assert.DoesNotContain("BannerView", Output.ToString());

        GoogleAdmob.instance.RequestBanner();
        Host.Step(1);
        Assert.Contains("BannerView shown YOUR_ADMOB_BANNER_UNIT_ID", Output.ToString());
        // Clearing the capture lets the exact-match asserts see only the one line that each toggle
        // prints.
        Output.GetStringBuilder().Clear();
        GoogleAdmob.instance.ShowBanner(false);
        Assert.Equal("BannerView hidden YOUR_ADMOB_BANNER_UNIT_ID\n", Output.ToString());
        Output.GetStringBuilder().Clear();
        GoogleAdmob.instance.ShowBanner(true);
        Assert.Equal("BannerView shown YOUR_ADMOB_BANNER_UNIT_ID\n", Output.ToString());
    }
}
