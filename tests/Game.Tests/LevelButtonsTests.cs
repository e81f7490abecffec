/*
 * Xunit tests that load a scene in a TestWorld, drive it with scripted tap, drag and wait steps,
 * and check the resulting popups, scene names, trace lines and PlayerPrefs. Each test owns its
 * TestWorld through a using block, so the world is disposed when the test ends. Purchases are
 * tested both ways: unpaid, and after BillingService.SetOwnedForTest marks full_version as owned
 * just before the store button is tapped. The theory skips dragging tools and sends
 * event_tool_done through Messenger itself. PremiumTool adds one extra BaseTool to a controller's
 * first bar, so a test can check that a purchase also unlocks a tool the level does not count.
 */
using System.Linq;
using Host;
using Plugins.Billing;
using QUAROBEX;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // A level's map, store and progress buttons, the store's purchase (unpaid; paid where a test's call set it owned),
    // the map's rate prompt and LevelUIController's tool counting.
    public class LevelButtonsTests
    {
        /// <summary>
        /// Hierarchy paths passed to TestWorld commands. Locked is the fourth icon in the curtain
        /// bar, which the unpaid test expects to stay locked.
        /// </summary>
        const string Ui = "Canvas/LevelUI/", Bed = "Canvas/Bg/GameLayer/Bed", Confirm = "Canvas/ConfirmPopUp(Clone)/Container/",
            Store = "Canvas/IapPopUp(Clone)/", Locked = Ui + "SecondBar/ScrollBar/Viewport/Content/CurtainIcons/Icon4";
        /// <summary>
        /// Eleven "next" steps. The TidyRoomScene tests run them before touching tools, and the
        /// PackageScene test takes only the first six.
        /// </summary>
        static readonly string[] Talk = Enumerable.Repeat("next", 11).ToArray();

        [Fact]
        public void MapButtonAsksAndOnlyAYesLoadsTheMapOnceThePopupHasClosed()
        {
            using var w = new TestWorld("TidyRoomScene");
            // The 1.3-second wait lets the confirm popup finish opening, so the next two asserts
            // can expect a mask alpha of 0.5 and a container at full scale.
            w.Run("tap " + Ui + "MapBtn", "wait 1.3");
            var pop = Object.FindObjectOfType<ConfirmPopUpController>();
            Assert.Equal(0.5f, pop.mask.color.a, 3);
            Assert.Equal(Vector3.one, pop.container.localScale);
            w.Run("tap " + Confirm + "NoBtn");
            // After No, calling OnClickYES on the closing popup must not load anything: three
            // seconds later the popup is destroyed, the scene is unchanged and no loading screen
            // shows.
            pop.OnClickYES();
            w.Wait(3);
            Assert.True(pop == null);
            Assert.Equal("TidyRoomScene", w.Scene);
            Assert.False(Loading.IsShowing);
            w.Run("tap " + Ui + "MapBtn", "wait 1.3", "tap " + Confirm + "YesBtn");
            // Right after Yes the loading screen is not up yet. It appears within two seconds, and
            // by then the popup is already gone, so the map load starts only after the popup has
            // closed.
            Assert.False(Loading.IsShowing);
            Assert.True(w.Until(() => Loading.IsShowing, 2));
            Assert.Null(Object.FindObjectOfType<ConfirmPopUpController>());
            Assert.True(w.Until(() => w.Scene == "MapScene", 2));
        }

        [Fact]
        public void ReindeerLevelsOwnMapButtonAsksToo()
        {
            using var w = new TestWorld("ReindeerScene");
            // This scene's map button sits directly under Canvas. After No, the two-second wait
            // shows that the scene stays put.
            w.Run("tap Canvas/MapBtn", "wait 1.3", "tap " + Confirm + "NoBtn", "wait 2");
            Assert.Equal("ReindeerScene", w.Scene);
            w.Run("tap Canvas/MapBtn", "wait 1.3", "tap " + Confirm + "YesBtn");
            Assert.True(w.Until(() => w.Scene == "MapScene", 4));
        }

        [Fact]
        public void UnpaidPurchaseUnlocksNothingAndALockedIconOpensTheStore()
        {
            using var w = new TestWorld("TidyRoomScene");
            w.Run(Talk);
            // full_version is not marked as owned here, so the purchase fails and only the failure
            // line is logged.
            w.Run("tap " + Ui + "StoreBtn", "tap " + Store + "FullVersionBtn", "wait 0.5");
            Assert.Contains("log: iap: purchase failed: full_version", w.Trace);
            w.Run("tap " + Store + "CloseBtn", "wait 0.5");
            Assert.Null(Object.FindObjectOfType<IapPopUp>());
            // Dragging the curtain onto the bed opens its icon bar. Tapping the locked fourth icon
            // reopens the store, and the icon stays locked with its Lock child showing. The
            // curtain particle plays exactly once.
            w.Run("drag " + Ui + "FirstBar/Tools/Curtain " + Bed, "tap " + Locked, "wait 0.5");
            Assert.NotNull(Object.FindObjectOfType<IapPopUp>());
            Assert.True(TestWorld.Get<ToolIconButton>(Locked).isLocked);
            Assert.True(TestWorld.Find(Locked + "/Lock").activeSelf);
            Assert.Equal(1, w.Trace.Count(l => l == "particle: CurtainParticle"));
        }

        [Fact]
        public void PaidPurchaseFromAPopupsLockedIconUnlocksThePopupTheLevelAndItsUncountedPremiumTool()
        {
            using var w = new TestWorld("PackageScene");
            var ui = Object.FindObjectOfType<PackageUiController>();
            var gift = PremiumTool(ui);
            const string Bag = "Canvas/BagPopup(Clone)/SecondBar/ScrollBar/Viewport/Content/PigmentIcons/Icon4";
            w.Run(Talk.Take(6).ToArray());
            // Dragging the bag onto BagPlace opens BagPopup, and tapping its locked fourth pigment
            // icon opens the store.
            w.Run("wait 1", "drag Canvas/Left_Anchor/FirstBar/Tools/Bag Scene/Elsa/ElsaTalk/Targets/BagPlace", "wait 1", "tap " + Bag, "wait 0.5");
            // toolsCount is still 5 even though PremiumTool added the Gift tool, so the premium
            // tool is not counted.
            Assert.Equal(5, ui.toolsCount);
            Assert.True(gift.transform.Find("Lock").gameObject.activeSelf);
            Assert.NotNull(Object.FindObjectOfType<IapPopUp>());
            Assert.True(TestWorld.Get<ToolIconButton>(Bag).isLocked);
            // Ownership is set only now, after the store has opened, so the next tap on
            // FullVersionBtn succeeds.
            BillingService.SetOwnedForTest("full_version", true);
            w.Run("tap " + Store + "FullVersionBtn", "wait 1");
            Assert.Contains("log: iap: purchased full_version", w.Trace);
            Assert.Null(Object.FindObjectOfType<IapPopUp>());
            // A single purchase unlocks every icon in the popup, the last hat icon on the level's
            // own bar, and hides the premium tool's Lock.
            Assert.All(Object.FindObjectOfType<BagPopup>().GetComponentsInChildren<ToolIconButton>(true), i => Assert.False(i.isLocked));
            Assert.False(ui.hatIconsBar.GetComponentsInChildren<ToolIconButton>(true).Last().isLocked);
            Assert.False(gift.transform.Find("Lock").gameObject.activeSelf);
        }

        [Fact]
        public void PaidPurchaseOnTheMapUnlocksEveryNode()
        {
            using var w = new TestWorld("MapScene");
            w.Run("wait 1", "tap Canvas/MapUI/StoreBtn", "wait 0.5");
            // With default progress, Lv2 cannot be tapped before the purchase.
            Assert.False(TestWorld.Get<Collider2D>("Map/Container/RoadLvs/Lv2").enabled);
            BillingService.SetOwnedForTest("full_version", true);
            w.Run("tap " + Store + "FullVersionBtn", "wait 1");
            // After the purchase, all seven nodes Lv1 to Lv7 have their colliders enabled.
            Assert.All(Enumerable.Range(1, 7), lv => Assert.True(TestWorld.Get<Collider2D>("Map/Container/RoadLvs/Lv" + lv).enabled));
        }

        [Fact]
        public void ProgressShowsTwoOfFiveAfterTwoToolsEachSpinningTheButton()
        {
            using var w = new TestWorld("TidyRoomScene");
            w.Run(Talk);
            var btn = TestWorld.Find(Ui + "ProgressBtn").transform;
            w.Run("drag " + Ui + "FirstBar/Tools/Pillow " + Bed);
            // One finished tool makes the progress button spin past 90 degrees within two seconds.
            Assert.True(w.Until(() => btn.eulerAngles.z > 90, 2));
            w.Run("drag " + Ui + "FirstBar/Tools/Blanket " + Bed, "wait 1.5", "tap " + Ui + "ProgressBtn", "wait 0.5");
            // After 1.5 seconds the button's rotation is back to zero. There is one settlement
            // particle per finished tool, and the popup reads "2/5".
            Assert.Equal(Vector3.zero, btn.eulerAngles);
            Assert.Equal(2, w.Trace.Count(l => l == "particle: particles_tools_settlement(Clone)"));
            Assert.Equal("2/5", TestWorld.Get<Text>("Canvas/ProgressPopup(Clone)/Progress").text);
        }

        [Fact]
        public void RatingOnTheMapSetsTheFlagThatKeepsThePromptAway()
        {
            using var w = new TestWorld();
            // Setting the entry count to 3 before the map loads makes the rate prompt appear; the
            // rate-prompt theory checks the same count.
            MapPageManager.lvInCount = 3;
            w.Load("MapScene").Run("tap Canvas/RateUsWhy(Clone)/RateBtn", "wait 0.5");
            Assert.True(UnlockManager.instance.GetRateused());
            Assert.Null(Object.FindObjectOfType<RateUsWhy>());
        }

        // A repeated name counts once; only the last distinct tool ends the level (never lowering the saved
        // unlock level) or, where the level has a closing talk (level 2), hands over to it (ShowOtherContentAction).
        [Theory]
        [InlineData("TidyRoomScene", 1)]
        [InlineData("PackageScene", 2)]
        public void LevelEndsOnlyOnTheLastDistinctToolOrHandsOverToItsClosingTalk(string scene, int lv)
        {
            using var w = new TestWorld();
            // A saved unlock level of 5, higher than either scene's level, shows that finishing
            // the level never lowers it.
            PlayerPrefs.SetInt("UnlockMapLevel", 5);
            w.Load(scene).Wait(2);
            var ui = Object.FindObjectOfType<LevelUIController>();
            var names = ui.tools.Select(t => t.name).ToArray();
            // Sends every tool except the first, then sends names[1] and names[2] again. With five
            // tools that is 1, 2, 3, 4, 1, 2: six events but only four distinct names, so
            // toolsFinishedCount must be 4, which is names.Length - 1. This needs at least three
            // tools.
            foreach (var n in names.Skip(1).Append(names[1]).Append(names[2]))
                Messenger.DispatchEvent("event_tool_done", n);
            w.Wait(3);
            Assert.Equal(names.Length - 1, ui.toolsFinishedCount);
            Assert.False(Loading.IsShowing);
            // Counts the talk lines before the last tool is sent, so the count afterwards can show
            // how many lines the closing talk added.
            int talks = w.Trace.Count(l => l.StartsWith("log: talk: "));
            Messenger.DispatchEvent("event_tool_done", names[0]);
            // The first tool is sent twice. Level 1 must load the map within eight seconds; level
            // 2 must stay in its scene and add exactly lv - 1 = 1 talk line.
            Messenger.DispatchEvent("event_tool_done", names[0]);
            Assert.Equal(lv == 1, w.Until(() => w.Scene == "MapScene", 8));
            Assert.Equal(talks + lv - 1, w.Trace.Count(l => l.StartsWith("log: talk: ")));
            // UnlockMapLevel stays at 5. LvCompleteCount1 becomes 1, while LvCompleteCount2 stays
            // 0 because level 2 hands over to its talk instead of ending.
            Assert.Equal(5, PlayerPrefs.GetInt("UnlockMapLevel"));
            Assert.Equal(lv == 1 ? 1 : 0, PlayerPrefs.GetInt("LvCompleteCount" + lv));
        }

        // A premium (Full_Level) tool kept on the first bar beside the counted tools, with its "Lock".
        static BaseTool PremiumTool(LevelUIController ui)
        {
            // Places the tool under the first bar, next to the counted tools, with an Image so it
            // shows up like the other tools.
            var rt = Build.Ui("Gift", ui.firstBar, 0, -300);
            rt.gameObject.AddComponent<Image>();
            // This Lock child is what the paid test expects to be shown before the purchase and
            // hidden after it.
            Build.Image("Lock", rt);
            var t = rt.gameObject.AddComponent<BaseTool>();
            t.drager = rt.gameObject.AddComponent<UGUIDrag>();
            // Full_Level is the shop type that the paid test expects the full_version purchase to
            // unlock.
            t.iapShopType = IapPopUp.IapShopType.Full_Level;
            return t;
        }
    }
}
