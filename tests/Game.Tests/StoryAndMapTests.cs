/*
 * Xunit tests for the home story and the level map. They check the five voiced story lines, how
 * the map shows a newly unlocked node, how the sign walks from the current node to a tapped one in
 * either direction, that locked nodes ignore taps, and when the rate prompt appears. Progress is
 * set up beforehand through PlayerPrefs, BasePageManager.sharedData or MapPageManager.lvInCount.
 * Walk records which nodes the sign stops over, and Tappable treats a node as open only when its
 * collider is enabled and its sprite is white.
 */
using System.Collections.Generic;
using System.Linq;
using QUAROBEX;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StoryAndMapTests
    {
        const string Road = "Map/Container/RoadLvs/";

        [Fact]
        public void StoryTellsFiveVoicedLinesThenLoadsTheMap()
        {
            using var w = new TestWorld("HomeScene");
            // After three seconds there is still no NextBtn under TalkUI.
            w.Wait(3);
            Assert.Null(TestWorld.Find("Canvas/TalkUI/NextBtn"));
            // Four "next" steps stay in HomeScene and the fifth loads the map. The five talk lines
            // come with story1 to story5, played in order.
            w.Run("next", "next", "next", "next");
            Assert.Equal("HomeScene", w.Scene);
            w.Run("next");
            Assert.True(w.Until(() => w.Scene == "MapScene", 5));
            Assert.Equal(5, w.Trace.Count(l => l.StartsWith("log: talk: ")));
            Assert.Equal(Enumerable.Range(1, 5).Select(i => "sound: story" + i), w.Trace.Where(l => l.StartsWith("sound: story")));
        }

        [Fact]
        public void MapRevealsTheNewLevelAndWalksTheSignToTheTappedOne()
        {
            using var w = new TestWorld();
            PlayerPrefs.SetInt("UnlockMapLevel", 3);
            // UnlockedMap in sharedData marks level 3 as newly unlocked. At 0.1 seconds only Lv1
            // and Lv2 are open; by two seconds Lv3 is open too, and the shiny sound has played.
            BasePageManager.sharedData["UnlockedMap"] = 3;
            w.Load("MapScene").Wait(0.1f);
            Assert.Equal(new[] { true, true, false, false, false, false, false }, Enumerable.Range(1, 7).Select(Tappable));
            w.Wait(2);
            Assert.Equal(new[] { true, true, true, false, false, false, false }, Enumerable.Range(1, 7).Select(Tappable));
            Assert.Contains("sound: shiny", w.Trace);
            // The sign starts at Lv1, offset by 0.05 to the side and 0.6 upward.
            Assert.Equal(Node(1) + new Vector3(0.05f, 0.6f), Sign.position);
            w.Run("tap " + Road + "Lv3");
            // The sign walks Lv1, Lv2, Lv3 in order, then LevelScenes[2] loads with CurrentLv set
            // to 3.
            Assert.Equal(new[] { "Lv1", "Lv2", "Lv3" }, Walk(w));
            Assert.Equal(MyScenesConfigs.LevelScenes[2], w.Scene);
            Assert.Equal(3, PlayerPrefs.GetInt("CurrentLv"));
            // The map left behind no listener for a purchase made in the level.
            w.Wait(0.1f);
            // o == null uses Unity's equality, which is true for a destroyed object, so no handler
            // may belong to a destroyed map object.
            Assert.DoesNotContain(((System.Delegate)TestWorld.Events["event_unlock_level"]).GetInvocationList(), d => d.Target is Object o && o == null);
        }

        [Fact]
        public void MapHomeLoadsTheStoryAndStoreOpensTheStore()
        {
            using var w = new TestWorld("MapScene");
            w.Wait(1);
            w.Run("tap Canvas/MapUI/StoreBtn");
            Assert.NotNull(Object.FindObjectOfType<IapPopUp>());
            // The store closes from its own root path, and HomeBtn then loads HomeScene.
            w.Run("tap IapPopUp(Clone)/CloseBtn", "tap Canvas/MapUI/HomeBtn");
            Assert.True(w.Until(() => w.Scene == "HomeScene", 5));
        }

        [Fact]
        public void MapWalksBackwardsFromAHigherLevel()
        {
            using var w = new TestWorld();
            PlayerPrefs.SetInt("UnlockMapLevel", 7);
            PlayerPrefs.SetInt("CurrentLv", 5);
            w.Load("MapScene").Wait(2);
            w.Run("tap " + Road + "Lv2");
            // Starting from CurrentLv 5, the sign walks down through Lv4 and Lv3 to Lv2, and
            // LevelScenes[1] loads.
            Assert.Equal(new[] { "Lv5", "Lv4", "Lv3", "Lv2" }, Walk(w));
            Assert.Equal(MyScenesConfigs.LevelScenes[1], w.Scene);
        }

        [Fact]
        public void MapNodeNotYetUnlockedIgnoresTaps()
        {
            using var w = new TestWorld();
            PlayerPrefs.SetInt("UnlockMapLevel", 2);
            w.Load("MapScene").Wait(2);
            // Lv3 is beyond UnlockMapLevel 2, so the tap changes no scene, plays no button sound
            // and leaves currentLv at 1.
            w.Run("tap " + Road + "Lv3", "wait 3");
            Assert.Equal("MapScene", w.Scene);
            Assert.DoesNotContain("sound: button_common", w.Trace);
            Assert.Equal(1, UnlockManager.currentLv);
        }

        /// <summary>
        /// Only three entries show the prompt; four or zero entries do not, and three entries with
        /// Rateused set do not either.
        /// </summary>
        [Theory]
        [InlineData(3, false, true)]
        [InlineData(4, false, false)]
        [InlineData(0, false, false)]
        [InlineData(3, true, false)]
        public void RatePromptShowsOnEveryThirdLevelEntryUntilUsed(int entries, bool rated, bool shows)
        {
            using var w = new TestWorld();
            if (rated) PlayerPrefs.SetInt("Rateused", 1);
            MapPageManager.lvInCount = entries;
            w.Load("MapScene").Wait(0.5f);
            Assert.Equal(shows, Object.FindObjectOfType<RateUsWhy>() != null);
        }

        static Transform Sign => TestWorld.Find("Map/Container/Sign").transform;
        static Vector3 Node(int lv) => TestWorld.Find(Road + "Lv" + lv).transform.position;

        static bool Tappable(int lv)
        {
            var node = TestWorld.Find(Road + "Lv" + lv);
            // Both the enabled collider and the white sprite colour are required, so a node that
            // is tappable but still tinted counts as not open.
            return node.GetComponent<Collider2D>().enabled && node.GetComponent<SpriteRenderer>().color == Color.white;
        }

        // The nodes the sign stops over (0.8 above each), in order, until the level's scene loads.
        static List<string> Walk(TestWorld w)
        {
            // Each poll adds a node when the sign is within 0.01 of the point 0.8 above it, unless
            // that node was the last one added, so waiting over a node records it once. Polling
            // stops when the scene changes or after 15 seconds, and the result of Until is not
            // checked.
            var stops = new List<string>();
            w.Until(() =>
            {
                if (w.Scene != "MapScene") return true;
                for (int lv = 1; lv <= 7; lv++)
                    if (Vector3.Distance(Sign.position, Node(lv) + new Vector3(0, 0.8f)) < 0.01f && stops.LastOrDefault() != "Lv" + lv)
                        stops.Add("Lv" + lv);
                return false;
            }, 15);
            return stops;
        }
    }
}
