// Stand-in for the Google Mobile Ads plugin: there is no ad network here, so an ad loads at once,
// and showing it prints a line naming the ad unit, then closes it as a viewer would.
using System;

namespace GoogleMobileAds.Api;

public class AdRequest
{
    public class Builder
    {
        public AdRequest Build() => new AdRequest();
    }
}

public class InterstitialAd
{
    private readonly string adUnitId;
    private bool loaded;
    public event EventHandler<EventArgs> AdClosed;

    public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
    public void LoadAd(AdRequest request) => loaded = true;
    public bool IsLoaded() => loaded;
    public void Destroy() => loaded = false;

    public void Show()
    {
        Console.WriteLine("ad shown: " + adUnitId);
        loaded = false;
        AdClosed?.Invoke(this, EventArgs.Empty);
    }
}
