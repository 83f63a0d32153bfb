// Stand-in for Google Mobile Ads (GoogleMobileAds.Api), an ad service that can't be had here: every
// load gives a blank ad, and only a test's own call makes the next load fail.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition
    {
        Bottom
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class BannerView
    {
        public static int shown;
        bool loaded;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
        }

        public void Show()
        {
            if (loaded)
                shown++;
        }
    }

    public class InterstitialAd
    {
        public static int shown;
        public static bool failNextLoad;
        bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public InterstitialAd(string adUnitId)
        {
        }

        /// <summary>
        /// Loading finishes at once here and its event fires before LoadAd returns, unlike the real
        /// service, which loads over the network and raises the events later.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            if (failNextLoad)
            {
                failNextLoad = false;
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs());
                return;
            }
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (loaded)
                shown++;
            loaded = false;
        }
    }
}
