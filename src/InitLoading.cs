/*
 * Runs the startup sequence. It shows the logo and loading bar, asks BannerManager to load
 * banners, waits 0.5 seconds, then checks every 0.1 seconds whether the ready callback has fired.
 * On success it shows the full banner, and loading scene 1 waits until that closes; on failure
 * scene 1 loads at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InitLoading : MonoBehaviour
{
    [SerializeField]
    private BannerManager bannerManager;
    [SerializeField]
    private bool UseGooglePlay;
    [SerializeField]
    private bool UseGooglePlayDelayed;


    private void Start() {
        StartCoroutine(GameInit());
    }

    void Update() {

    }

    private IEnumerator GameInit()
    {
        bool loadBanner = false;
        bool bannerReady = false;

        bannerManager.ShowLogo(true);
        bannerManager.ShowLoadingBar(true);
        // The callback may run inside LoadBanner itself or frames later, so it only sets flags for
        // the loop below to read.
        bannerManager.LoadBanner(ready => {
            loadBanner = true;
            bannerReady = ready;
        });

        yield return new WaitForSeconds(0.5f);

        while (true)
        {
            if ( loadBanner )
            {
                if ( bannerReady )
                {
                    bannerManager.ShowFullBanner(() =>
                    {
                        CloseBanner();

                    });
                    yield break;
                }
                else
                {
                    CloseBanner();
                    yield break;
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    private void CloseBanner()
    {
        Debug.Log("CloseBanner Start " + Time.realtimeSinceStartup);

        bannerManager.ShowLogo(true);
        bannerManager.ShowLoadingBar(true);

        SceneManager.LoadScene(1);
    }

}
