// Stand-in for the ad SDK's manager (Google Mobile Ads). An ad service is not rebuilt here:
// the scene holds one of these, and an interstitial ad shows nothing.
using UnityEngine;

public class GoogleAdManager : MonoBehaviour
{
    public static GoogleAdManager instance;

    void Awake()
    {
        instance = this;
    }

    public void ShowInterstitialAd()
    {
        Debug.Log("GoogleAdManager stand-in: no ad is shown");
    }
}
