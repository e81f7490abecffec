/*
 * Runs MapScene in a TestWorld and checks the interstitial ad flow against time. Each test either
 * pauses and resumes the world or calls AdBlocker.ShowInterstitialAds directly, then advances
 * simulated time with Wait. It then checks whether the blocker object exists, how often the
 * after-ad callback has run and which Debug.Log lines reached the trace. To steer each case,
 * adsPlugin.showDelay or a test-owned purchase is changed before the call, and each world is
 * disposed by its using declaration.
 */
using System.Linq;
using Plugins.Billing;
using QUAROBEX;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The interstitial ad: PluginManager shows one when the game comes back from the background.
    public class AdTests
    {
        /// <summary>
        /// The blocker is looked up anew on each read, so every assert sees it as it is at that
        /// moment.
        /// </summary>
        static GameObject Blocker => GameObject.Find("AdBlocker(Clone)");

        [Fact]
        public void ResumingShowsAnAdBehindABlackBlockerUntilItCloses()
        {
            using var w = new TestWorld("MapScene");
            w.Run("wait 1", "pause");
            Assert.Null(Blocker);
            // Pausing alone shows nothing, but the blocker appears at once on resume, black behind
            // the ad.
            w.Run("resume");
            Assert.Equal(Color.black, TestWorld.Get<Image>("AdBlocker(Clone)/Block").color);
            // The blocker is still up 2.2 s after the resume and gone 0.5 s later, with its
            // removal logged exactly once.
            w.Wait(2.2f);
            Assert.NotNull(Blocker);
            w.Wait(0.5f);
            Assert.Null(Blocker);
            Assert.Equal(1, w.Trace.Count(l => l == "log: RemoveBlocker"));
        }

        /// <summary>
        /// Traced cases: (false,false) returns true, keeps the blocker at 2.3 s, removes it by 2.8
        /// s and runs the callback once. (true,false) never shows the ad, so the blocker stays
        /// until a timeout between 2.8 s and 5.3 s removes it with the overtime log, and the
        /// callback never runs. (false,true) returns false, runs the callback at once, and never
        /// makes a blocker or logs AdsSuccessTrue.
        /// </summary>
        [Theory]
        [InlineData(false, false)]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void AfterAdsRunsOnceWhenTheAdClosesOrAtOnceWithoutAds(bool neverShown, bool removedByPurchase)
        {
            using var w = new TestWorld("MapScene");
            w.Wait(0.1f);
            // Owning the full version makes ShowInterstitialAds return false and call the callback
            // before it returns.
            if (removedByPurchase) BillingService.SetOwnedForTest("full_version", true);
            // A negative delay keeps the ad from ever showing.
            if (neverShown) PluginManager.Instance.adsPlugin.showDelay = -1;
            int after = 0;
            Assert.Equal(!removedByPurchase, AdBlocker.ShowInterstitialAds(() => after++));
            Assert.Equal(removedByPurchase ? 1 : 0, after);
            w.Wait(2.3f);
            Assert.Equal(!removedByPurchase, Blocker != null);
            w.Wait(0.5f);
            Assert.Equal(neverShown, Blocker != null);
            Assert.Equal(neverShown ? 0 : 1, after);
            w.Wait(2.5f);
            Assert.Null(Blocker);
            Assert.Equal(neverShown ? 0 : 1, after);
            Assert.Equal(neverShown ? 1 : 0, w.Trace.Count(l => l == "log: RemoveBlocker--overtime"));
            Assert.Equal(!removedByPurchase, w.Trace.Contains("log: AdsSuccessTrue"));
        }

        [Fact]
        public void AnAdShownAfterTheTimeoutStillRunsAfterAdsWhenItCloses()
        {
            using var w = new TestWorld("MapScene");
            w.Wait(0.1f);
            // The ad shows 6 s after the call, after the timeout has already removed the blocker
            // by 5.5 s, and the callback still runs once by 8.5 s.
            PluginManager.Instance.adsPlugin.showDelay = 6;
            int after = 0;
            AdBlocker.ShowInterstitialAds(() => after++);
            w.Wait(5.5f);
            Assert.Null(Blocker);
            w.Wait(3);
            Assert.Equal(1, after);
        }
    }
}
