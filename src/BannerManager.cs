/*
 * Shows a bottom banner ad and loads and shows interstitial ads through the Google Mobile Ads API,
 * keeping one interstitial and one request in static fields. RequestInterstitial creates both on
 * first use, hooks the load callbacks and starts a load. A successful load shows the ad at once,
 * and a failed one only resets state. While a load is pending, objBlack is active and
 * onInterstitialLoading is true. InitBannerManager must run before these static calls, since they
 * reach objBlack through Instance.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;

public class BannerManager : MonoBehaviour {

    public static bool onInterstitialLoading;
    public GameObject objBlack;
    static BannerManager bm;
    public static BannerManager Instance;
    public void InitBannerManager()
    {
        Instance = GetComponent<BannerManager>();
        objBlack.SetActive(false);
    }

    void Awake()
    {
    }

    public static void RequestBanner()
    {
        string banner_id = "YOUR_BANNER_AD_UNIT_ID";
        BannerView bannerView = new BannerView(banner_id, AdSize.Banner, AdPosition.Bottom);
        AdRequest request = new AdRequest.Builder().Build();
        bannerView.LoadAd(request);
        bannerView.Show();
    }

    private static InterstitialAd interstitial;
    private static AdRequest request;

    public static void TryRequestInterstitial()
    {
        // Needs interstitial and request from RequestInterstitial; each call starts a fresh load
        // that ends in one of the two handlers below.
        onInterstitialLoading = true;
        Instance.objBlack.SetActive(true);
        Debug.Log("admgr try request ad interstitial");
        interstitial.LoadAd(request);
    }
    

    private static void TryShowInterstitial()
    {
        Instance.objBlack.SetActive(false);
        Debug.Log("admgr interstitial try show");
        onInterstitialLoading = false;
        // The cover is hidden and the flag cleared before this check, so a failed show leaves
        // nothing pending.
        if (interstitial.IsLoaded())
        {
            Debug.Log("admgr interstitial loaded fine and try show");
            interstitial.Show();
        }
        else
        {
            Debug.Log("admgr interstitial try fail");
        }
    }
    

    public static void HandleOnAdLoaded(object sender, EventArgs args)
    {
        TryShowInterstitial();
    }

    public static void HandleOnAdFailed(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("admgr ad load fail!!");
        Instance.objBlack.SetActive(false);
        onInterstitialLoading = false;
    }
    public static void RequestInterstitial()
    {
        // 광고 배치 고유 ID("YOUR_AD_UNIT_ID")를 입력합니다.
        string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
        Debug.Log("admgr request insterstitial1! first");

        // Interstitial 광고 배치 개체를 만듭니다.
        if (interstitial == null)
        {
            Debug.Log("admgr set interstitial values");
            interstitial = new InterstitialAd(adUnitId);

            // 광고 요청을 초기화합니다.
            request = new AdRequest.Builder().Build();
        }

        interstitial.OnAdLoaded += HandleOnAdLoaded;
        interstitial.OnAdFailedToLoad += HandleOnAdFailed;

        // Interstitial 광고를 로드합니다.
        TryRequestInterstitial();
    }
}
