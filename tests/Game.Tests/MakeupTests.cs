/*
 * Xunit tests for the makeup level (LevelScenes[5]). One test plays the whole level with preset
 * GameData choices, one checks how nail stickers are dropped and capped, and one checks that a
 * full_version purchase unlocks every icon. The helpers Scribble, OpenNail and AddSticker only
 * build command strings for TestWorld.Run, and the tests chain them in the order the level asks
 * for them.
 */
using System.Linq;
using Plugins.Billing;
using QUAROBEX;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MakeupTests
    {
        const string Tools = "Canvas/LevelUI/FirstBar/Tools/", Face = "Makeup/Elsa/", Bar = "Canvas/LevelUI/SecondBar/ScrollBar/Viewport/Content/";
        const string Pop = "Canvas/NailPopup(Clone)/", PopBar = Pop + "SecondBar/ScrollBar/Viewport/Content/";

        [Fact]
        public void PlayThroughAfterLevelFiveKeepsEveryChoiceAndUnlocksLevelSeven()
        {
            using var w = new TestWorld();
            var d = GameData.Instance;
            (d.hairIndex, d.fringeIndex, d.earingsIndex, d.dressIndex, d.shoesIndex) = (1, 2, 3, 3, 2);
            w.Load(MyScenesConfigs.LevelScenes[5]).Wait(0.5f);
            var v = Object.FindObjectOfType<MakeupController>();
            Assert.Equal(new[] { "hair1", "hairBack", "fringe2", "earings3", "earings3", "dress3", "dress3_1", "shoes2" },
                new[] { v.hairFront, v.hairBack, v.fringe, v.leftEarings, v.rightEarings, v.dress, v.dressBack, v.shoes }.Select(s => s.sprite.name));
            Assert.True(v.dressBack.gameObject.activeSelf && v.hairBack.gameObject.activeSelf);
            // Every MeshRenderer under the princess starts disabled.
            Assert.All(v.princess.GetComponentsInChildren<MeshRenderer>(), r => Assert.False(r.enabled));

            // Two "next" steps come before the eyeball drag. Picking Icon2 must set eyeball2 on
            // the right ball as well.
            w.Run("next", "next", "drag " + Tools + "Eyeball " + Face + "Eyes/LeftBall", "tap " + Bar + "EyeballIcons/Icon2", "tap Canvas/LevelUI/SecondBar/FinishBtn");
            Assert.Equal("eyeball2", v.rightBall.sprite.name);
            Scribble(w, "Eyelash", "EyelashCanvas", 1);
            Scribble(w, "Eyeliner", "EyelinerCanvas", 2);
            Scribble(w, "Eyeshadow", "EyeshadowCanvas", 3);
            // Scrubbing only the top mouth and waiting three seconds opens no MouthIcons bar. The
            // bar appears only after the bottom mouth is scrubbed, and the Scribble call then
            // names MouthIcons because that bar is not called LipstickIcons.
            w.Run("scrub " + Tools + "Lipstick " + Face + "TopMouth", "wait 3");
            Assert.Null(TestWorld.Find(Bar + "MouthIcons"));
            Scribble(w, "Lipstick", "ButtomMouth", 2, "MouthIcons");
            Assert.Equal(new[] { "eyelash1", "eyeliner2", "eyeshadow3", "mouthTop2", "mouthButtom2" },
                new[] { v.eyelashCanvas, v.eyelinerCanvas, v.eyeshadowCanvas, v.topMouthCanvas, v.buttomMouthCanvas }.Select(p => p.sourceTexture.name));
            // The scrub must leave the eyeliner canvas fully covered.
            Assert.Equal(1f, v.eyelinerCanvas.Coverage());

            var nail = OpenNail(w);
            // The nail popup opens with shape 1.
            Assert.Equal("nailCover1", nail.nailCover.sprite.name);
            w.Run("tap " + PopBar + "ShapeIcons/Icon2", "tap " + Pop + "ColorBtn", "tap " + PopBar + "ColorIcons/Icon1", "tap " + Pop + "StickerBtn");
            AddSticker(w, 1, Pop + "NailCoverCol");
            AddSticker(w, 2, Pop + "NailCoverCol");
            // After Shape 2 is chosen, the colour overlay follows the cover sprite and still has
            // exactly one PolygonCollider2D.
            Assert.Equal(("nailCover2", "nailCover2", 1), (nail.nailCover.sprite.name, nail.nailCoverCol.sprite.name, nail.nailCoverCol.GetComponents<PolygonCollider2D>().Length));
            Assert.True(nail.nailColor.enabled);
            Assert.Equal("nailColor1", nail.nailColor.sprite.name);
            Assert.Equal(new[] { "sticker1", "sticker2" }, Enumerable.Range(0, 2).Select(i => nail.stickerContainer.GetChild(i).name));
            w.Run("tap " + Pop + "CloseBtn");
            // Closing the nail popup leads to the closing talk line. After one more "next" the map
            // loads, the five chosen indices are saved, and UnlockMapLevel becomes 7.
            Assert.True(w.Until(() => w.Trace.Contains("log: talk: You look beautiful.")));
            w.Run("next");
            Assert.True(w.Until(() => w.Scene == "MapScene", 10));
            Assert.Equal((2, 1, 2, 3, 2), (d.eyeballIndex, d.eyelashIndex, d.eyelinerIndex, d.eyeshadowIndex, d.lipstickIndex));
            Assert.Equal(7, PlayerPrefs.GetInt("UnlockMapLevel"));
        }

        [Fact]
        public void StickersDroppedOffTheNailGoAndAtMostTwentyStay()
        {
            using var w = new TestWorld(MyScenesConfigs.LevelScenes[5]);
            var nail = OpenNail(w, "next", "next");
            w.Run("tap " + Pop + "StickerBtn");
            // A sticker dragged onto the close button instead of the nail is removed, leaving zero
            // children.
            AddSticker(w, 1, Pop + "CloseBtn");
            w.Wait(1);
            Assert.Equal(0, nail.stickerContainer.childCount);
            // Twenty-one taps leave twenty stickers, and the one extra tap plays a single Error
            // sound.
            for (int i = 0; i < 21; i++) w.Run("tap " + PopBar + "StickerIcons/Icon2");
            w.Wait(1);
            Assert.Equal(20, nail.stickerContainer.childCount);
            Assert.Single(w.Trace, "sound: Error");
        }

        [Fact]
        public void FullVersionUnlocksEveryIconOfTheLevelAndTheNailPopup()
        {
            using var w = new TestWorld();
            // Ownership is set before the scene loads, so the level starts out already unlocked.
            BillingService.SetOwnedForTest("full_version", true);
            w.Load(MyScenesConfigs.LevelScenes[5]);
            var nail = OpenNail(w, "next", "next");
            var c = Object.FindObjectOfType<MakeupUiController>();
            var bars = new[] { c.eyeballIconsBar, c.eyelashIconsBar, c.eyelinerIconsBar, c.eyeshadowIconsBar, c.mouthIconsBar,
                nail.nailIconsBar, nail.colorIconsBar, nail.decorationIconsBar };
            Assert.All(bars.SelectMany(b => b.GetComponentsInChildren<ToolIconButton>(true)), b => Assert.False(b.isLocked));
        }

        // A scribble tool over its canvas; once it is back its bar opens: pick an icon, finish.
        static void Scribble(TestWorld w, string tool, string canvas, int icon, string bar = null) =>
            w.Run("scrub " + Tools + tool + " " + Face + canvas, "wait 2", $"tap {Bar}{bar ?? tool + "Icons"}/Icon{icon}", "tap Canvas/LevelUI/SecondBar/FinishBtn");

        /// <summary>
        /// Runs the given steps, then drags Nail onto the hand and waits 0.5 seconds. It returns
        /// the popup, or null if no NailPopup opened.
        /// </summary>
        static NailPopup OpenNail(TestWorld w, params string[] before)
        {
            w.Run(before.Append("drag " + Tools + "Nail " + Face + "HandTarget/Hand").Append("wait 0.5").ToArray());
            return Object.FindObjectOfType<NailPopup>();
        }

        /// <summary>
        /// Tapping icon i creates sticker{i} under the popup's Stickers, and the drag then drops it
        /// on dropOn. Dropped on NailCoverCol the sticker stays; dropped on CloseBtn it is removed.
        /// </summary>
        static void AddSticker(TestWorld w, int i, string dropOn) =>
            w.Run($"tap {PopBar}StickerIcons/Icon{i}", $"drag {Pop}Stickers/sticker{i} {dropOn}");
    }
}
