// Stand-in for the AdMob plug-in: an ad service. Banner calls are logged and kept as state; an interstitial is
// ready once requested and shown (logged) at most once per request.
using System;
using UnityEngine;

public enum AdMobBanner { Phone_320x50, Tablet_300x250, Tablet_468x60, Tablet_728x90, SmartBanner }
public enum AdMobLocation { TopLeft, TopCenter }

public static class AdMob
{
    static AdMob()
    {
        EngineHost.Resetting += () =>
        {
            bannerShown = false; interstitialReady = false; interstitialsShown = 0;
            interstitialReceivedAdEvent = null;
        };
    }

    public static event Action interstitialReceivedAdEvent;

    /// <summary>Readable state for the host and tests.</summary>
    public static bool bannerShown { get; private set; }
    public static bool interstitialReady { get; private set; }
    public static int interstitialsShown { get; private set; }

    public static void createBanner(string iosUnitId, string androidUnitId, AdMobBanner type, AdMobLocation location)
    {
        bannerShown = true;
        Debug.Log(string.Format("[AdMob] createBanner {0} {1} at {2}", androidUnitId, type, location));
    }

    public static void destroyBanner()
    {
        bannerShown = false;
        Debug.Log("[AdMob] destroyBanner");
    }

    public static void requestInterstital(string androidUnitId, string iosUnitId)
    {
        Debug.Log("[AdMob] requestInterstital " + androidUnitId);
        // The interstitial is ready at once, and the received event fires inside this call,
        // whereas a real ad request loads over the network, reports later and can fail.
        interstitialReady = true;
        var handler = interstitialReceivedAdEvent;
        if (handler != null) handler();
    }

    public static bool isInterstitalReady() { return interstitialReady; }

    public static void displayInterstital()
    {
        Debug.Log(interstitialReady ? "[AdMob] displayInterstital" : "[AdMob] displayInterstital: no interstitial ready");
        if (interstitialReady) interstitialsShown++;
        interstitialReady = false;
    }

    public static void setTagForChildDirectedTreatment(bool tagForChildDirectedTreatment)
    {
        Debug.Log("[AdMob] setTagForChildDirectedTreatment " + tagForChildDirectedTreatment);
    }
}
