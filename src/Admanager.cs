/*
 * Loads an interstitial ad at start, shows it automatically the first time it is loaded, and after
 * each close destroys it and loads a new one that showAd can display on demand.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;

public class Admanager : MonoBehaviour
{

    private InterstitialAd interstitial;
    /// <summary>
    /// Cleared after the first automatic show, so Update shows at most one ad without a showAd
    /// call.
    /// </summary>
    private bool flag = true;
    private void Start()
    {
        RequestInterstitial();
    }

    private void Update()
    {
        if(flag && interstitial.IsLoaded()){
        interstitial.Show();
        flag = false;
        }
    }

    private void RequestInterstitial()
    {
        string adUnitId = "YOUR_AD_UNIT_ID";

        interstitial = new InterstitialAd(adUnitId);

        // Interstitial ad event handlers
        interstitial.AdClosed += interstitial_AdClosed;

        AdRequest adRequest = new AdRequest.Builder().Build();
        interstitial.LoadAd(adRequest);
    }

    private void interstitial_AdClosed(object sender, EventArgs e)
    {
        // Detaches this handler and releases the closed ad before RequestInterstitial replaces the
        // field.
        interstitial.AdClosed -= interstitial_AdClosed;
        interstitial.Destroy();
        RequestInterstitial();
    }


    public void showAd()
    {
        // Does nothing while the replacement ad is still loading.
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
    }

    public void quit()
    {
        Application.Quit();
    }
}
