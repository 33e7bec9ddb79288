using UnityEngine;
// Import the AdMob Plugin
using GoogleMobileAds.Api;
using System;

public class GoogleAdmob : MonoBehaviourSingleton<GoogleAdmob>
{
    // banner
    private BannerView bannerView;
    // Full Screen ads
    private InterstitialAd interstitial;
    // Video Reward ads
    private RewardBasedVideoAd rewardBasedVideo;

    // flag variable
    // "tells when to try show the banner
    bool bannerInit = false;

    //Ads Status delegate (0일 경우 광고 시청 실패, 1일 경우 광고 시청 완료)
    private System.Action<int> showAdsEnd;
    //Ads Status delegate (0일 경우 광고 준비 실패, 1일 경우 광고 준비 완료)
    private System.Action<int> readyAdsEnd;

    private System.Action<int> finishInterstitial;
    //광고 로딩중인지
    private bool loadvideoReq;
    //광고 시청 성공 여부(닫기 버튼이 나왔을 경우 둘중의 할나)
    private bool redwardSuccess;

    private string adUnitId;

    void Start()
    {
        DontDestroyOnLoad(this.gameObject);
        InitVideoReward();
        RequestInterstitial();
    }

    #region=================banner[상단/하단 광고 배너]
    // This is the method where we will be requesting a banner Ad
    public void RequestBanner() 
    {
        if (!bannerInit)
        {
            string adIdBanner = "YOUR_ADMOB_BANNER_UNIT_ID";

            // create a banner _ size and position
            bannerView?.Destroy();
            bannerView = new BannerView(adIdBanner, AdSize.Banner, AdPosition.Bottom);

            // Called when an ad request has successfully loaded.
            bannerView.OnAdLoaded += HandleAdLoaded;
            // Called when an ad request failed to load.
            bannerView.OnAdFailedToLoad += HandleAdFailedToLoad;
            // Called when an ad is clicked.
            bannerView.OnAdOpening += HandleAdOpened;
            // Called when the user returned from the app after an ad click.
            bannerView.OnAdClosed += HandleAdClosing;
            // Called when the ad click caused the user to leave the application.
            bannerView.OnAdLeavingApplication += OnAdLeavingApplication;

            // create a general request, and attach our banner to it
            AdRequest request = new AdRequest.Builder()
                .AddTestDevice(AdRequest.TestDeviceSimulator)
                .AddTestDevice("YOUR_TEST_DEVICE_ID_1")

                .Build();

            // Request to Load a banner to the Bower
            bannerView.LoadAd(request);
        }
        else
        {
            // create a general request, and attach our banner to it
            AdRequest request = new AdRequest.Builder().Build();

            // Request to Load a banner to the Bower
            bannerView.LoadAd(request);
        }
    }

    public void HandleAdLoaded(object sender, EventArgs args)
    {
        bannerInit = true;
        // Make the banner visible
        bannerView.Show();
    }

    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
    }

    public void HandleAdOpened(object sender, EventArgs args)
    {
    }

    public void HandleAdClosing(object sender, EventArgs args)
    {
    }

    public void OnAdLeavingApplication(object sender, EventArgs args)
    {
    }

    public void ShowBanner(bool enable )
    {
        if(!bannerInit)
            return;
        
        if(enable)
            bannerView.Show();
        else
            bannerView.Hide();
            
    }
    #endregion

    #region =================전면 광고
    public void RequestInterstitial()
    {
        string adIdInterstitial = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";

        Debug.Log("RequestInterstitial " + adIdInterstitial);
        // Initialize an InterstitialAd.
        interstitial = new InterstitialAd(adIdInterstitial);
        // Called when an ad request has successfully loaded.
        interstitial.OnAdLoaded += HandleAdLoaded2;
        // Called when an ad request failed to load.
        interstitial.OnAdFailedToLoad += HandleAdFailedToLoad2;
        // Called when an ad is clicked.
        interstitial.OnAdOpening += HandleAdOpened2;
        // Called when the user returned from the app after an ad click.
        interstitial.OnAdClosed += HandleAdClosing2;
        // Called when the ad click caused the user to leave the application.
        interstitial.OnAdLeavingApplication += OnAdLeavingApplication;

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder()
            .AddTestDevice(AdRequest.TestDeviceSimulator)
            .AddTestDevice("YOUR_TEST_DEVICE_ID_2")
            .Build();
        // Load the interstitial with the request.
        interstitial.LoadAd(request);
    }

    /// <summary>
    /// shows the full screen ads (this is the method that will be called)
    /// </summary> 
    public void ShowInterstitial(Action<int> finish)
    {
        finishInterstitial = finish;
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
        else
        {
            interstitial.Destroy();
            RequestInterstitial();
            finishInterstitial?.Invoke(0);
        }

    }

    public void HandleAdLoaded2(object sender, EventArgs args)
    {
        Debug.Log("////////////////1");
    }

    public void HandleAdFailedToLoad2(object sender, System.EventArgs args)
    {
        Debug.Log("////////////////2");
    }

    public void HandleAdOpened2(object sender, System.EventArgs args)
    {
        Debug.Log("////////////////3");
    }

    public void HandleAdClosing2(object sender, System.EventArgs args)
    {
        Debug.Log("////////////////4");
        finishInterstitial?.Invoke(1);
        interstitial.Destroy();
        RequestInterstitial();
    }

    public void OnAdLeavingApplication2(object sender, System.EventArgs args)
    {
        Debug.Log("////////////////5");
    }
    #endregion

    #region =================보상형 동영상 광고
    public bool IsVideoReady()
    {
        return rewardBasedVideo.IsLoaded();
    }


    public void InitVideoReward()
    {
        // Get singleton reward based video ad 

        #region 보상형 동영상 핸들러
        rewardBasedVideo = RewardBasedVideoAd.Instance;

        // Called when an ad request has successfully loaded.
        rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        // Called when an ad request failed to load.
        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        // Called when an ad is shown.
        rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        // Called when the ad starts to play.
        rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        // Called when the user should be rewarded for watching a video.
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        // Called when the ad is closed.
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        // Called when the ad click caused the user to leave the application.
        rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
        #endregion

    }

    private void RequestRewardBasedVideo(AdManager.AdsType adsType)
    {
        string adIdeReward = "";
        if (adsType == AdManager.AdsType.Revive)
        {
            adIdeReward = "YOUR_ADMOB_REWARDED_UNIT_ID";
        }


        if (loadvideoReq) //로딩중에는 로딩하지 않기.
            return;

        //Create an empty ad request.
        AdRequest request = new AdRequest.Builder()
            .AddTestDevice(AdRequest.TestDeviceSimulator)
            .AddTestDevice("YOUR_TEST_DEVICE_ID_3")
            .Build();
        // Load the rewarded video ad with the request.
        rewardBasedVideo.LoadAd(request, adIdeReward);
        loadvideoReq = true;
    } 


    /// <summary>
    /// ready: 광고 준비 결과 (준비 성공 1/ 준비 실패 0)
    /// result: 광고 시청 결과 (시청 완료 1/ 시청 중단 0)
    /// </summary> 
    public void ShowRewardBasedVideo(AdManager.AdsType adsType, Action<int> ready ,Action<int> result)
    {
        redwardSuccess = false;
        readyAdsEnd = ready;
        showAdsEnd = result;
        RequestRewardBasedVideo(adsType);
    }

    public void CancelShowRewardBasedVideo()
    {
        readyAdsEnd = null;
    }

    #region 보상형 동영상 핸들러 함수
    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoLoaded event received");
        loadvideoReq = false;
        if (readyAdsEnd != null)
        {
            readyAdsEnd(1);
            rewardBasedVideo.Show();
        }
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print(
            "HandleRewardBasedVideoFailedToLoad event received with message: "
                             + args.Message);
        loadvideoReq = false;
        if (readyAdsEnd != null)
        {
            readyAdsEnd(0);
        }
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        
        readyAdsEnd = null;
        if (redwardSuccess)
        {
            showAdsEnd(1);
        }
        else
        {
            showAdsEnd(0); // 광고보기 중단
        }
        redwardSuccess = false;
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        MonoBehaviour.print(
            "HandleRewardBasedVideoRewarded event received for "
                        + amount.ToString() + " " + type);
        redwardSuccess = true;
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoLeftApplication event received");
    }
    #endregion
    #endregion

}
