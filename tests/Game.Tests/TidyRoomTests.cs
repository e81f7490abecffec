/*
 * Plays the first level scene from start to map through TestWorld script lines, checking sprites,
 * trace lines and PlayerPrefs after each stage of tidying. The stages run in a fixed order:
 * dialogue, pillow and blanket, curtain, cup, candles, then the return to the map. Each stage's
 * drags target objects that the previous stage leaves in place, so reordering them changes what
 * exists at each path.
 */
using System.Linq;
using QUAROBEX;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestWorld;

namespace Game.Tests
{
    public class TidyRoomTests
    {
        /// <summary>
        /// Prefixes end in a slash so a child name can be appended directly; Popup carries
        /// "(Clone)" because it names an instantiated prefab.
        /// </summary>
        const string Layer = "Canvas/Bg/GameLayer/", Tools = "Canvas/LevelUI/FirstBar/Tools/",
            Icons = "Canvas/LevelUI/SecondBar/ScrollBar/Viewport/Content/CurtainIcons/", Popup = "Canvas/CandlePopup(Clone)/";

        [Fact]
        public void TidyingTheRoomUnlocksLevelTwoAndGoesToTheMap()
        {
            using var w = new TestWorld(MyScenesConfigs.LevelScenes[0]);
            w.Run("next");
            w.Wait(1);
            // Precision 2 compares after rounding to two decimals, so a character still easing
            // into place fails.
            Assert.Equal(-180, Find("Canvas/Elsa").transform.localPosition.x, 2);
            Assert.Equal(160, Find("Canvas/Lily").transform.localPosition.x, 2);
            // One "next" above plus these ten makes eleven, which is why eleven talk logs and
            // eleven lv1_ sounds are expected below.
            w.Run(Enumerable.Repeat("next", 10).ToArray());
            w.Run("drag " + Tools + "Pillow " + Layer + "Bed", "drag " + Tools + "Blanket " + Layer + "Bed");
            Assert.Null(Find("Canvas/Elsa"));
            Assert.Equal(11, w.Trace.Count(l => l.StartsWith("log: talk: ")));
            Assert.Equal(11, w.Trace.Count(l => l.StartsWith("sound: lv1_")));
            Assert.Equal("quilt", Get<Image>(Layer + "Quilt").sprite.name);
            Assert.Equal("blanket", Get<Image>(Layer + "Blanket").sprite.name);

            // Icon3 is tapped last, so its sprite wins; the curtain only counts as done after
            // FinishBtn and a second's wait.
            w.Run("drag " + Tools + "Curtain " + Layer + "Bed", "tap " + Icons + "Icon2", "tap " + Icons + "Icon3");
            Assert.Equal("bed_curtain3", Get<Image>(Layer + "Curtain").sprite.name);
            Assert.DoesNotContain("log: toolDone------>Curtain", w.Trace);
            w.Run("tap Canvas/LevelUI/SecondBar/FinishBtn", "wait 1");
            Assert.Contains("log: toolDone------>Curtain", w.Trace);

            // The hand hint survives the first drop and is gone after two taps, but the cup needs
            // a third tap to empty and log toolDone.
            w.Run("drag " + Tools + "Cup " + Layer + "CupPlace");
            Assert.NotNull(Find(Layer + "Hand"));
            w.Run("tap " + Layer + "Cup", "tap " + Layer + "Cup");
            Assert.Null(Find(Layer + "Hand"));
            Assert.DoesNotContain("log: toolDone------>Cup", w.Trace);
            w.Run("tap " + Layer + "Cup");
            Assert.Equal(0, Get<Image>(Layer + "Cup/Liquid").fillAmount, 3);
            Assert.Contains("log: toolDone------>Cup", w.Trace);

            // The snuffer held 1 s of its 2 s on a candle: the ring is half down; taken off, the candle burns on.
            w.Run("drag " + Tools + "Candle " + Layer + "Candles", "wait 1");
            GameObject snuffer = Find(Popup + "Candle"), candle = Find(Popup + "Candles/Candle1");
            var timer = Get<CandlePopup>("Canvas/CandlePopup(Clone)").timer;
            // The drag is driven by hand instead of a script line so the timer can be sampled
            // before the release.
            EngineHost.BeginDrag(snuffer, EngineHost.ScreenPos(snuffer));
            EngineHost.Drag(snuffer, EngineHost.ScreenPos(candle));
            w.Wait(1);
            Assert.True(timer.gameObject.activeSelf);
            Assert.InRange(timer.fillAmount, 0.4f, 0.6f);
            EngineHost.EndDrag(snuffer, EngineHost.ScreenPos(candle));
            w.Wait(0.5f);
            Assert.False(timer.gameObject.activeSelf);
            Assert.Equal(1, timer.fillAmount);
            Assert.NotNull(Find(Popup + "Candles/Candle1"));
            // Each candle gets its own drag with a 2.2 argument and half a second after; only
            // after all five does the popup close.
            for (int i = 1; i <= 5; i++) w.Run("drag " + Popup + "Candle " + Popup + "Candles/Candle" + i + " 2.2", "wait 0.5");
            Assert.Null(Find("Canvas/CandlePopup(Clone)"));
            Assert.Null(Find(Layer + "CandleLight"));
            Assert.NotNull(Find(Layer + "BlackMask"));

            // Until returns false after 10 s without MapScene, failing the test rather than
            // hanging.
            Assert.True(w.Until(() => w.Scene == "MapScene", 10));
            Assert.Equal(2, PlayerPrefs.GetInt("UnlockMapLevel"));
            Assert.Equal(1, PlayerPrefs.GetInt("LvCompleteCount1"));
            // The Lv2 collider is checked only after two more seconds on the map.
            w.Wait(2);
            Assert.True(Find("Map/Container/RoadLvs/Lv2").GetComponent<Collider2D>().enabled);
        }
    }
}
