/*
 * Shows rewarded and interstitial ads by walking a priority list of provider functions. Google
 * AdMob is tried first and Unity Ads second. Each provider answers through a callback: a "not
 * shown" result moves the chain on to the next provider, and any other result ends the chain and
 * goes to the caller. A successful view is reported after a 0.3 second coroutine delay. Init must
 * run before any show call, or the lists are empty and the caller gets 0 at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdManager : MonoBehaviourSingleton<AdManager>
{
	public enum AdsType
    {
		GameEndSkip,
		Revive,
    }

	private enum ShowAdsType
    {
		Google,
		Facebook,
		Unity,
    }


	/// <summary>
	/// The first int is 0 when the ad could not be shown at all, which makes the chain try the next
	/// provider. The second int is 1 only when the reward was earned.
	/// </summary>
	private delegate void ShowAdsFunc(AdsType adsType, System.Action<int , int> result);
	/// <summary>
	/// A 0 means nothing was shown, so the next provider is tried.
	/// </summary>
	private delegate void ShowAdsFunc2(System.Action<int> result);

	private List<ShowAdsFunc> showRewardAdsTypePrioty = new List<ShowAdsFunc>();
	private List<ShowAdsFunc2> showInterstitialAdsTypePrioty = new List<ShowAdsFunc2>();

	private bool showAdsFlag = false;


	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update () {
		
	
	}

	/// <summary>
	/// The order of the Add calls sets the try order. Calling Init again appends every provider a
	/// second time.
	/// </summary>
	public void Init()
    {
		showRewardAdsTypePrioty.Add(ShowRewardVideoGoogle);
		showRewardAdsTypePrioty.Add(ShowRewardVideoUnity);

		showInterstitialAdsTypePrioty.Add(ShowInterstitialGoogle);
		showInterstitialAdsTypePrioty.Add(ShowInterstitialUnity);
		Debug.Log("AdManager Init " + showRewardAdsTypePrioty.Count);
    }

	public void ShowInterstitial(System.Action<int> showResult)
    {
		if (showInterstitialAdsTypePrioty.Count == 0)
		{
			if (showResult != null)
			{
				showResult(0);
			}

			return;
		}

		int i = 0;
		var func = showInterstitialAdsTypePrioty[i];

		ShowInterstitial(func, i, showResult);
	}

	/// <summary>
	/// The next provider starts from inside the previous provider's callback. Each call captures
	/// its own index, so every step moves one entry further. When the list runs out, the caller
	/// gets 0.
	/// </summary>
	void ShowInterstitial(ShowAdsFunc2 showAds, int index, System.Action<int> showResult)
	{
		showAds(
			(result) =>
			{
				if (result == 0)
				{
					index++;

					if (index < showInterstitialAdsTypePrioty.Count)
					{
						var func = showInterstitialAdsTypePrioty[index];

						ShowInterstitial(func, index, showResult);
					}
					else
					{
						if (showResult != null)
						{
							showResult(0);
						}
					}
				}
				else
				{
					if (showResult != null)
					{
						showResult(result);
					}
				}
			}
		);
	}

	void ShowInterstitialGoogle(System.Action<int> showResult)
	{
		MonoBehaviourSingleton<GoogleAdmob>.instance.ShowInterstitial(
			(result) =>
			{
				if (result == 1)
				{
					StartCoroutine(ShowVideoEnd(showResult));
				}
				else
				{
					if (showResult != null)
					{
						showResult(0);
					}
				}
			}
		);
	}

	/// <summary>
	/// Reports 1 as soon as the Unity ad finishes, whatever its reward result, and reports 0 if no
	/// ad is ready.
	/// </summary>
	void ShowInterstitialUnity(System.Action<int> showResult)
	{
		if (MonoBehaviourSingleton<UnityAds>.instance.CheckReady(AdsType.GameEndSkip))
		{
			MonoBehaviourSingleton<UnityAds>.instance.ShowRewardedAd(AdsType.GameEndSkip,
				(result) =>
				{
					if (showResult != null)
					{
						showResult(1);
					}
				}
			);
		}
		else
		{
			if (showResult != null)
			{
				showResult(0);
			}
		}
	}


	public void ShowRewardVideo(AdsType adsType, System.Action<int> showResult)
	{
		Debug.Log("ShowRewardVideo " + showRewardAdsTypePrioty.Count);

		if (showRewardAdsTypePrioty.Count == 0)
		{
			if (showResult != null)
			{
				showResult(0);
			}

			return;
		}

		int i = 0;
		var func = showRewardAdsTypePrioty[i];

		RunShowAds(adsType, func, i, showResult);
	}

	/// <summary>
	/// Trace: Google reports (0,0), so index becomes 1 and Unity is tried. If Unity plays to the
	/// end, ShowVideoEnd delivers (1,1) after 0.3 s and showResult receives 1. If the user skipped,
	/// Unity gives (1,0) and showResult receives 0 without trying any further provider.
	/// </summary>
	void RunShowAds(AdsType adsType, ShowAdsFunc showAds, int index, System.Action<int> showResult)
	{
		showAds(adsType,
			(readyAds, rewardResult) =>
			{
				if (readyAds == 0)
				{
					index++;

					if (index < showRewardAdsTypePrioty.Count)
					{
						var func = showRewardAdsTypePrioty[index];

						RunShowAds(adsType, func, index, showResult);
					}
					else
					{
						if (showResult != null)
						{
							showResult(0);
						}
					}
				}
				else
				{
					if (showResult != null)
					{
						showResult(rewardResult);
					}
				}
			}
		);
	}

	/// <summary>
	/// Maps AdMob's two callbacks onto the (shown, rewarded) pair. The first callback acts only on
	/// a 0, and the second reports the reward outcome.
	/// </summary>
	void ShowRewardVideoGoogle(AdsType adsType, System.Action<int,int> result)
    {
		MonoBehaviourSingleton<GoogleAdmob>.instance.ShowRewardBasedVideo(adsType,
			//전혀 못 본 상황(ready fail, closed without watch video, reward fail)
			(ready) =>
			{
				if (ready == 0)
				{
					showAdsFlag = false;
					if (result != null)
					{
						//다 보지 못했을 경우
						result(0, 0);
					}
				}
			},
			(rewardResult) =>
			{
				if (rewardResult == 1)
				{
					//보상받았을 경우
					StartCoroutine(ShowVideoEnd(result));
				}
				else
				{
					//마지막까지 보지 않은 경우
					if (result != null)
					{
						result(1, 0);
					}
				}
				showAdsFlag = false;
			}
		);
	}

	public void ShowRewardVideoUnity(AdsType adsType, System.Action<int,int> result)
	{
		Debug.Log("ShowRewardVideoUnity " + MonoBehaviourSingleton<UnityAds>.instance.CheckReady(adsType));
		
		if (MonoBehaviourSingleton<UnityAds>.instance.CheckReady(adsType))
		{
			MonoBehaviourSingleton<UnityAds>.instance.ShowRewardedAd(adsType,
				(rewardResult) =>
				{
					if (rewardResult == 1)
					{
						//보상받았을 경우
						StartCoroutine(ShowVideoEnd(result));
					}
					else
					{
						//마지막까지 보지 않은 경우
						if (result != null)
						{
							result(1, 0);
						}
					}
				}
			);
		}
		else
		{
			if (result != null)
			{
				result(0, 0);
			}
		}
    }

	/// <summary>
	/// Waits 0.3 s of scaled time before reporting success. The C# compiler picks this overload or
	/// the two-int one from the callback's delegate type.
	/// </summary>
	IEnumerator ShowVideoEnd(System.Action<int> result)
    {
		yield return new WaitForSeconds(0.3f);

		if (result != null)
        {
			result(1);

		}
	}

	IEnumerator ShowVideoEnd(System.Action<int,int> result)
	{
		yield return new WaitForSeconds(0.3f);

		if (result != null)
		{
			result(1, 1);

		}
	}
}
