// Stand-in for the ad plugin (Plugins.Ads): an interstitial that reports itself shown, then closed, on the engine's time.
using System;
using UnityEngine;

namespace Plugins.Ads
{
    public class AdsPlugin
    {
        public float showDelay = 0.5f, closeDelay = 2f; // showDelay < 0: the ad never shows
        public event Action OnShown;
        public event Action OnClosed;

        public bool ShowAd(int placementId)
        {
            if (showDelay >= 0)
                EngineHost.Schedule(showDelay, () =>
                {
                    OnShown?.Invoke();
                    EngineHost.Schedule(closeDelay, () => OnClosed?.Invoke());
                });
            return true;
        }
    }
}
