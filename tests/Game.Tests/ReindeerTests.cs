/*
 * Xunit tests for the reindeer balancing level (LevelScenes[2]). Both tests close the help popup
 * to start a countdown and then let the deer fall; a fall costs a heart, and the third fall opens
 * a confirm popup that offers a restart. Balance holds the button opposite the deer every frame
 * until the run ends and returns how long the run lasted. Hearts reads each heart's x scale, where
 * 0 means the heart is lost. Page is read fresh through ReindeerManager.Instance each time.
 */
using System.IO;
using System.Linq;
using QUAROBEX;
using UnityEngine;
using Xunit;
using static Game.Tests.TestWorld;

namespace Game.Tests
{
    public class ReindeerTests
    {
        const string Ui = "Canvas/ReindeerUi/", Deer = "Reindeer/View2/Deer/", Confirm = "Canvas/ConfirmPopUp(Clone)/Container/";
        static readonly string Scene = MyScenesConfigs.LevelScenes[2];
        static ReindeerPageController Page => ReindeerManager.Instance.pageViewController;

        [Fact]
        public void OneFallThenBalancingToTheEndUnlocksLevelFourAndGoesToTheMap()
        {
            using var w = new TestWorld(Scene);
            // Four "next" steps open the help popup. With no saved bag picture, the deer carries
            // the plain Bag, and its outfit shows the index-1 sprites.
            w.Run("next", "next", "next", "next", "wait 1");
            Assert.NotNull(Find("Canvas/HelpPopup(Clone)"));
            Assert.Equal("PerspectiveCamera", Camera.main.name);
            Assert.True(Find(Deer + "Bag").activeSelf);
            Assert.False(Get<UnityEngine.UI.Image>(Deer + "BagImg").enabled);
            Assert.Equal(new[] { "strap1", "hat_down1", "hat_up1", "cloak_up" },
                new[] { "Belt", "HatDown", "HatUp", "CloakUp" }.Select(n => Get<SpriteRenderer>(Deer + n).sprite.name));

            // Closing the help counts 3-2-1-go; left alone, the wind drifts the deer past the edge.
            w.Run("tap Canvas/HelpPopup(Clone)/CloseBtn");
            // Closing the help plays time3, time2, time1, time0 and time_go, then miss once the
            // deer drifts off.
            Assert.True(w.Until(() => w.Trace.Contains("sound: miss"), 10));
            Assert.Equal(new[] { "time3", "time2", "time1", "time0", "time_go", "miss" },
                w.Trace.Where(l => l.StartsWith("sound: time") || l == "sound: miss").Select(l => l.Substring(7)));
            // The pointer's x is twenty times the deer's, and the deer is turned 90 degrees on the
            // left and 270 on the right. For example, x = -2 gives a pointer x of -40 and an angle
            // of 90.
            float x = Page.deer.localPosition.x;
            Assert.True(Mathf.Abs(x) >= 2);
            Assert.Equal(x * 20, Page.pointer.localPosition.x, 0);
            Assert.Equal(x < 0 ? 90 : 270, Page.deer.eulerAngles.z, 1);
            // After 0.6 seconds the first heart has shrunk to zero.
            w.Wait(0.6f);
            Assert.Equal(new[] { 0f, 1f, 1f }, Hearts());

            // The rest of the run lasts 27 to 30 seconds and ends with cheers, with no further
            // miss.
            Assert.InRange(Balance(w), 27, 30);
            Assert.Contains("sound: cheers", w.Trace);
            Assert.Equal(1, w.Trace.Count(l => l == "sound: miss"));
            w.Run("next", "next", "next");
            Assert.True(w.Until(() => w.Scene == "MapScene", 10));
            // Seven talk lines in all, the finish particle, level 4 unlocked, and level 3's
            // completion count at 1.
            Assert.Equal(7, w.Trace.Count(l => l.StartsWith("log: talk: ")));
            Assert.Contains("particle: LevelFinishParticle", w.Trace);
            Assert.Equal(4, PlayerPrefs.GetInt("UnlockMapLevel"));
            Assert.Equal(1, PlayerPrefs.GetInt("LvCompleteCount3"));
        }

        // The third fall asks to restart: Yes gives the hearts back and a fresh 30-second run; No goes to the map.
        // The Yes run starts with the bag picture saved in level 2 on the deer.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ThirdFallAsksToRestart(bool yes)
        {
            // For Yes, a 40 by 30 PNG is written and the screenshot flag is set before the scene
            // loads, so the deer will show this picture.
            using var w = new TestWorld();
            if (yes)
            {
                File.WriteAllBytes(Path.Combine(w.Dir, "bag.png"), new Texture2D(40, 30).EncodeToPNG());
                GameData.Instance.bagScreenShot = true;
            }
            w.Load(Scene).Run("next", "next", "next", "next", "tap Canvas/HelpPopup(Clone)/CloseBtn");
            // Waits up to 30 seconds for three misses, after which the confirm popup offers a
            // restart.
            Assert.True(w.Until(() => Find(Confirm + "YesBtn") != null, 30));
            Assert.Equal(3, w.Trace.Count(l => l == "sound: miss"));
            w.Wait(0.6f);
            Assert.Equal(new[] { 0f, 0f, 0f }, Hearts());
            if (!yes)
            {
                w.Run("tap " + Confirm + "NoBtn");
                Assert.True(w.Until(() => w.Scene == "MapScene", 5));
                // After No, the map loads and UnlockMapLevel is still at its default of 1.
                Assert.Equal(1, PlayerPrefs.GetInt("UnlockMapLevel", 1));
                return;
            }
            // The saved picture is shown in BagImg at width 40, and the plain Bag is removed.
            Assert.Equal(40, Get<UnityEngine.UI.Image>(Deer + "BagImg").sprite.texture.width);
            Assert.Null(Find(Deer + "Bag"));
            // The timer reads 27 before Yes and resets to 30 afterwards, with all three hearts
            // back.
            Assert.Equal("27", Page.text.text);
            w.Run("tap " + Confirm + "YesBtn");
            Assert.True(w.Until(() => Find("Canvas/ConfirmPopUp(Clone)") == null, 3));
            Assert.Equal("30", Page.text.text);
            w.Wait(1);
            Assert.Equal(new[] { 1f, 1f, 1f }, Hearts());
            Assert.InRange(Balance(w), 29.9f, 31);
            Assert.Contains("sound: cheers", w.Trace);
        }

        static float[] Hearts() => Enumerable.Range(1, 3).Select(i => Page.heart.Find("Heart" + i).localScale.x).ToArray();

        // Holds the button on the far side from the deer while the run goes on, as a player keeps it in the middle;
        // returns the seconds the run lasted.
        static float Balance(TestWorld w)
        {
            // start stays -1 until the run state is seen. The callback returns true only once the
            // run has begun and the state has left Run; while the state is Run, it presses the
            // button on the side away from the deer every frame and asserts that the deer stays
            // within 0.5 of centre.
            float start = -1;
            Assert.True(w.Until(() =>
            {
                if (Page.deerState != DeerState.Run) return start >= 0;
                if (start < 0) start = Time.time;
                EngineHost.PointerDown(Find(Ui + (Page.deer.localPosition.x > 0 ? "LeftBtn" : "RightBtn")));
                Assert.InRange(Page.deer.localPosition.x, -0.5f, 0.5f);
                return false;
            }, 40));
            // Releases the pointer before the elapsed run time is returned.
            EngineHost.SetPointer(Vector3.zero, false);
            return Time.time - start;
        }
    }
}
