/*
 * Xunit tests for the bag-packing level (LevelScenes[1]). OpenBag plays six "next" steps and drags
 * the bag onto its place, so the tests start with BagPopup open. One test paints, draws and
 * decorates the bag, then checks that bag.png is saved in the world's Dir folder and that the
 * rope, cloak, hat and map tools become usable, ending on the map with level 3 unlocked. The other
 * tests check that the grey tools do nothing before the bag is done, and check the sticker cap and
 * the delete button.
 */
using System.IO;
using System.Linq;
using QUAROBEX;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestWorld;

namespace Game.Tests
{
    public class PackageTests
    {
        /// <summary>
        /// Tools live under Left_Anchor's first bar, and their drop targets live under
        /// ElsaTalk/Targets.
        /// </summary>
        const string Tools = "Canvas/Left_Anchor/FirstBar/Tools/", Elsa = "Scene/Elsa/ElsaTalk/", Targets = Elsa + "Targets/",
            Bag = "Canvas/BagPopup(Clone)/", Icons = Bag + "SecondBar/ScrollBar/Viewport/Content/";

        /// <summary>
        /// Builds a drag from a tool to its matching place. For example, Drag("Rope") gives "drag
        /// Canvas/Left_Anchor/FirstBar/Tools/Rope Scene/Elsa/ElsaTalk/Targets/RopePlace".
        /// </summary>
        static string Drag(string tool) => "drag " + Tools + tool + " " + Targets + tool + "Place";

        /// <summary>
        /// The caller owns the returned world and must dispose it, which both callers do with
        /// using.
        /// </summary>
        static TestWorld OpenBag()
        {
            var w = new TestWorld(MyScenesConfigs.LevelScenes[1]);
            w.Run("next", "next", "next", "next", "next", "next", "wait 1", Drag("Bag"), "wait 1");
            return w;
        }

        [Fact]
        public void PackingSavesTheBagPictureAndUnlocksLevelThree()
        {
            using var w = OpenBag();
            // Six talk lines have been logged by the time the bag opens.
            Assert.Equal(6, w.Trace.Count(l => l.StartsWith("log: talk: ")));
            // Before the bag is done, the rope tool and the second circle are grey.
            Assert.Equal(Color.gray, Get<Image>(Tools + "Rope/Image").color);
            Assert.Equal(Color.gray, Get<Image>("Canvas/Left_Anchor/FirstBar/Circle/Circle2").color);
            var popup = Get<BagPopup>("Canvas/BagPopup(Clone)");
            Assert.Equal("belt1", popup.belt.sprite.name);
            // Pigment 2 and then Pigment 3 are tapped, and the last tap wins: belt3 and bag3. The
            // self-scrub must then cover more than 90% of the bag.
            w.Run("tap " + Icons + "PigmentIcons/Icon2", "tap " + Icons + "PigmentIcons/Icon3",
                "scrub " + Bag + "Bag/BagPainter " + Bag + "Bag/BagPainter");
            Assert.Equal("belt3", popup.belt.sprite.name);
            Assert.Equal("bag3", popup.bagPainter.sourceTexture.name);
            Assert.True(popup.bagPainter.Coverage() > 0.9f);
            // Line Icon2 sets the pen colour to (255, 81, 0). Dragging from Figure to Belt draws a
            // stroke that covers between 5% and 90% of the bag.
            w.Run("tap " + Bag + "LineTab", "tap " + Icons + "LineIcons/Icon2", "drag " + Bag + "Bag/Figure " + Bag + "Bag/Belt");
            Assert.Equal((Color)new Color32(255, 81, 0, 255), popup.linePainter.penColor);
            Assert.InRange(popup.linePainter.Coverage(), 0.05f, 0.9f);
            // sticker1 is dropped on the figure and stays. sticker2 is dropped on the close button
            // and is removed. sticker3 is only tapped and stays, so only sticker1 and sticker3 are
            // left.
            w.Run("tap " + Bag + "FigureTab", "tap " + Icons + "FigureIcons/Icon1", "tap " + Bag + "StickerTab",
                "tap " + Icons + "StickerIcons/Icon1", "drag " + Bag + "Bag/Stickers/sticker1 " + Bag + "Bag/Figure",
                "tap " + Icons + "StickerIcons/Icon2", "drag " + Bag + "Bag/Stickers/sticker2 " + Bag + "CloseBtn",
                "tap " + Icons + "StickerIcons/Icon3");
            Assert.Equal(new[] { "sticker1", "sticker3" }, Children(Bag + "Bag/Stickers"));
            w.Run("tap " + Bag + "CloseBtn", "wait 1");

            // The bag is on Elsa with its strap, and its picture saved at the captured size.
            Assert.Null(Find("Canvas/BagPopup(Clone)"));
            Assert.Equal("strap3", Get<SpriteRenderer>(Elsa + "Belt").sprite.name);
            Assert.Equal("figure1", Get<SpriteRenderer>(Elsa + "Bag/Bag(Clone)/Figure").sprite.name);
            Assert.Equal(new[] { "sticker1", "sticker3" }, Children(Elsa + "Bag/Bag(Clone)/Stickers"));
            // The size of the capture is compared with the saved bag.png, which must be 400 by
            // 400.
            var shot = Get<PackageUiController>("Canvas/Left_Anchor").screenCaptureRect.Capture();
            // The 2 by 2 size is only a starting point; LoadImage resizes the texture to match the
            // PNG it reads.
            var saved = new Texture2D(2, 2);
            Assert.True(saved.LoadImage(File.ReadAllBytes(Path.Combine(w.Dir, "bag.png"))));
            Assert.Equal((400, 400), (saved.width, saved.height));
            Assert.Equal((shot.width, shot.height), (saved.width, saved.height));
            Assert.True(GameData.Instance.bagScreenShot);
            // Once the bag is done, the rope tool and the circle turn white.
            Assert.Equal(Color.white, Get<Image>(Tools + "Rope/Image").color);
            Assert.Equal(Color.white, Get<Image>("Canvas/Left_Anchor/FirstBar/Circle/Circle2").color);

            // Rope and cloak finish with a plain drag, and the cloak logs toolDone.
            w.Run(Drag("Rope"), Drag("Cloak"));
            Assert.NotNull(Find(Elsa + "Rope"));
            Assert.Equal("cloak_up", Get<SpriteRenderer>(Elsa + "CloakUp").sprite.name);
            Assert.Contains("log: toolDone------>Cloak", w.Trace);
            // The hat is not done when it is dropped or when an icon is picked; it logs toolDone
            // only after FinishBtn. Icon2 selects hat_down2.
            w.Run(Drag("Hat"));
            Assert.Equal("hat_up1", Get<SpriteRenderer>(Elsa + "HatUp").sprite.name);
            w.Run("tap Canvas/Left_Anchor/SecondBar/ScrollBar/Viewport/Content/HatIcons/Icon2");
            Assert.Equal("hat_down2", Get<SpriteRenderer>(Elsa + "HatDown").sprite.name);
            Assert.DoesNotContain("log: toolDone------>Hat", w.Trace);
            w.Run("tap Canvas/Left_Anchor/SecondBar/FinishBtn", "wait 3");
            Assert.Contains("log: toolDone------>Hat", w.Trace);

            // The map tool opens MapPopup instead of placing a map. Scrubbing the map closes the
            // popup and puts the map on Elsa.
            w.Run(Drag("Map"), "wait 1");
            Assert.Null(Find(Elsa + "Map"));
            w.Run("scrub Canvas/MapPopup(Clone)/Tool Canvas/MapPopup(Clone)/Map", "wait 1");
            Assert.Null(Find("Canvas/MapPopup(Clone)"));
            Assert.NotNull(Find(Elsa + "Map"));
            // Three more "next" steps end the level: nine talk lines in all (six plus three),
            // level 3 unlocked, and belt 3 and hat 2 saved.
            w.Run("next", "next", "next");
            Assert.True(w.Until(() => w.Scene == "MapScene", 10));
            Assert.Equal(9, w.Trace.Count(l => l.StartsWith("log: talk: ")));
            Assert.Equal(3, PlayerPrefs.GetInt("UnlockMapLevel"));
            Assert.Equal((3, 2), (GameData.Instance.beltIndex, GameData.Instance.hatIndex));
        }

        [Fact]
        public void GreyToolsCannotBeDraggedBeforeTheBagIsDone()
        {
            using var w = new TestWorld(MyScenesConfigs.LevelScenes[1]);
            // Before the bag is done, dragging Rope or Map places nothing, opens no popup and logs
            // no toolDone.
            w.Run("next", "next", "next", "next", "next", "next", "wait 1", Drag("Rope"), Drag("Map"), "wait 1");
            Assert.Null(Find(Elsa + "Rope"));
            Assert.Null(Find("Canvas/MapPopup(Clone)"));
            Assert.DoesNotContain(w.Trace, l => l.StartsWith("log: toolDone"));
        }

        [Fact]
        public void StickersStopAtTwentyAndDeleteClearsTheBagBackToBeltOne()
        {
            using var w = OpenBag();
            var popup = Get<BagPopup>("Canvas/BagPopup(Clone)");
            w.Run("tap " + Icons + "PigmentIcons/Icon2", "scrub " + Bag + "Bag/BagPainter " + Bag + "Bag/BagPainter",
                "tap " + Bag + "FigureTab", "tap " + Icons + "FigureIcons/Icon2", "tap " + Bag + "StickerTab");
            // Twenty taps give twenty stickers with no Error. A twenty-first sticker, even from a
            // different icon, is refused with the Error sound.
            for (int i = 0; i < 20; i++) w.Run("tap " + Icons + "StickerIcons/Icon1");
            Assert.Equal(20, popup.stickerContainer.childCount);
            Assert.DoesNotContain("sound: Error", w.Trace);
            w.Run("tap " + Icons + "StickerIcons/Icon2", "wait 0.5");
            Assert.Equal(20, popup.stickerContainer.childCount);
            Assert.Contains("sound: Error", w.Trace);

            // Delete resets the belt to belt1 (index 1), clears the figure, the stickers and the
            // paint, and empties secondContent.
            w.Run("tap " + Bag + "DeleteBtn");
            Assert.Equal("belt1", popup.belt.sprite.name);
            Assert.Equal(1, GameData.Instance.beltIndex);
            Assert.Null(popup.figure.sprite);
            Assert.Equal(0, popup.stickerContainer.childCount);
            Assert.Equal(0, popup.bagPainter.Coverage());
            Assert.Equal(0, popup.secondContent.childCount);
        }

        /// <summary>
        /// Returns the names of the direct children of path, in hierarchy order.
        /// </summary>
        static string[] Children(string path) =>
            Find(path).transform.Cast<Transform>().Select(t => t.name).ToArray();
    }
}
