/*
 * Plays the fifth level scene, the dress-up level, through TestWorld. Talked loads it and passes
 * the opening talk. Each test then drags a tool from the first bar onto a part of Elsa, taps an
 * icon in the second bar and taps Finish, or drives a drag by hand through EngineHost. The asserts
 * read sprite names, whether pieces are shown, Elsa's zoom scale, the fringe painter's coverage,
 * the indices left in GameData and the PlayerPrefs written once the game is back on MapScene. The
 * static import of TestWorld lets Find and Get be called unqualified.
 */
using System.IO;
using System.Linq;
using QUAROBEX;
using Plugins.Billing;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestWorld;

namespace Game.Tests
{
    public class DressupTests
    {
        /// <summary>
        /// Finish is a whole Run command rather than a path prefix, so it is passed to Run as it
        /// stands.
        /// </summary>
        const string Elsa = "Dressup/Princess/Elsa/", Tools = "Canvas/LevelUI/FirstBar/Tools/",
            Content = "Canvas/LevelUI/SecondBar/ScrollBar/Viewport/Content/", Finish = "tap Canvas/LevelUI/SecondBar/FinishBtn";

        static string SpriteOf(string path) => Get<SpriteRenderer>(Elsa + path).sprite?.name;
        /// <summary>
        /// This is false whenever TestWorld.Find gives null for the path, and the tests use it for
        /// pieces expected to be hidden.
        /// </summary>
        static bool Shown(string path) => Find(Elsa + path) != null;
        static Transform Princess => Find(Elsa.TrimEnd('/')).transform;

        /// <summary>
        /// The caller must dispose the returned world. Index 4 of LevelScenes is the level whose
        /// completion sets LvCompleteCount5.
        /// </summary>
        static TestWorld Talked()
        {
            var w = new TestWorld(MyScenesConfigs.LevelScenes[4]);
            w.Run("next", "next", "next", "next", "next");
            return w;
        }

        [Fact]
        public void DressingUpKeepsEachChoiceAndUnlocksLevelSix()
        {
            using var w = Talked();
            Assert.Equal(5, w.Trace.Count(l => l.StartsWith("log: talk: ")));
            // The comb dropped on the hair opens the hair bar, and Icon2 picks hair2. While a tool
            // is in use Elsa is zoomed to scale 0.8, against 0.48 after the last Finish.
            w.Run("drag " + Tools + "Comb " + Elsa + "Hair", "tap " + Content + "HairIcons/Icon2");
            Assert.Null(Find("Canvas/Elsa"));
            Assert.Null(Find("Dressup/Lily"));
            Assert.True(Shown("Bag"));
            Assert.Equal("strap1", SpriteOf("Belt"));
            Assert.Equal(0.8f, Princess.localScale.x, 3);
            Assert.False(Get<MeshRenderer>(Elsa + "slots/hair_upper/hair_upper").enabled);
            // Scrubbing the Color tool over the hair paints the fringe canvas, whose coverage then
            // reads 1 on source texture fringe1. ColorIcons Icon3 later swaps the texture to
            // fringe3 and keeps that coverage.
            w.Run(Finish, "scrub " + Tools + "Color " + Elsa + "Hair");
            var fringe = Get<RenderTexturePainter>(Elsa + "FringeCanvas");
            Assert.Equal(1, fringe.Coverage());
            Assert.Equal("fringe1", fringe.sourceTexture.name);
            // Each icon number becomes the sprite: earrings 2 gives earings2 and turns the earring
            // slot mesh off, dress 4 gives dress4 with back piece dress4_1, and shoes 2 gives
            // shoes2.
            w.Run("tap " + Content + "ColorIcons/Icon3", Finish,
                "drag " + Tools + "Earings " + Elsa + "Ears", "tap " + Content + "EaringIcons/Icon2", Finish,
                "drag " + Tools + "Dress " + Elsa + "Body", "tap " + Content + "DressIcons/Icon4", Finish,
                "drag " + Tools + "Shoes " + Elsa + "Feet", "tap " + Content + "ShoesIcons/Icon2", Finish);
            Assert.Equal(("hair2", "hairBack", "dress4", "dress4_1", "shoes2"),
                (SpriteOf("HairFront"), SpriteOf("HairBack"), SpriteOf("Dress"), SpriteOf("DressBack"), SpriteOf("Shoes")));
            Assert.Equal("earings2", SpriteOf("LeftEarings"));
            Assert.Equal("fringe3", fringe.sourceTexture.name);
            Assert.Equal(1, fringe.Coverage());
            Assert.False(Get<MeshRenderer>(Elsa + "slots/earring/earring").enabled);
            Assert.Equal(0.48f, Princess.localScale.x, 3);
            var d = GameData.Instance;
            // Color icon 3 is stored as fringeIndex 3, so the tuple reads hair 2, fringe 3,
            // earrings 2, dress 4 and shoes 2.
            Assert.Equal((2, 3, 2, 4, 2), (d.hairIndex, d.fringeIndex, d.earingsIndex, d.dressIndex, d.shoesIndex));
            // Within 10 s the game is back on MapScene, with map level 6 unlocked and level 5
            // counted once.
            Assert.True(w.Until(() => w.Scene == "MapScene", 10));
            Assert.Equal(6, PlayerPrefs.GetInt("UnlockMapLevel"));
            Assert.Equal(1, PlayerPrefs.GetInt("LvCompleteCount5"));
        }

        [Fact]
        public void OtherHairStylesAndDressesHaveNoBackPiece()
        {
            using var w = Talked();
            // Dress icon 3 has a back piece. Switching to icon 2 hides it, and hair icon 3 never
            // shows one.
            w.Run("drag " + Tools + "Comb " + Elsa + "Hair", "tap " + Content + "HairIcons/Icon3", Finish, "drag " + Tools + "Dress " + Elsa + "Body", "tap " + Content + "DressIcons/Icon3");
            Assert.True(Shown("DressBack"));
            w.Run("tap " + Content + "DressIcons/Icon2");
            Assert.False(Shown("HairBack"));
            Assert.False(Shown("DressBack"));
            Assert.Equal(("hair3", "dress2"), (SpriteOf("HairFront"), SpriteOf("Dress")));
        }

        [Fact]
        public void CombHeldOffTheHairShowsTheTipsUntilDropped()
        {
            using var w = Talked();
            w.Wait(3);
            GameObject comb = Find(Tools + "Comb"), tip = Find(Elsa + "Hair").transform.Find("Indicator").gameObject;
            // A hand-driven drag starts at the comb's own screen spot and is held at (900, 100),
            // off the hair.
            EngineHost.BeginDrag(comb, EngineHost.ScreenPos(comb));
            EngineHost.Drag(comb, new Vector3(900, 100));
            w.Wait(0.5f);
            // While the comb is held off target, the hair's Indicator tip shows and Elsa stays
            // zoomed at 0.8.
            Assert.True(tip.activeSelf);
            Assert.Equal(0.8f, Princess.localScale.x, 3);
            // Dropping off target hides the tip, zooms back to 0.48 and leaves hairIndex at 0, so
            // nothing is chosen.
            EngineHost.EndDrag(comb, new Vector3(900, 100));
            w.Wait(0.5f);
            Assert.False(tip.activeSelf);
            Assert.Equal(0.48f, Princess.localScale.x, 3);
            Assert.Equal(0, GameData.Instance.hairIndex);
        }

        [Fact]
        public void SavedBagPictureShowsInsteadOfThePlainBag()
        {
            using var w = new TestWorld();
            // The stub's EncodeToPNG gives a blank 40 by 30 PNG and LoadImage reads only its size,
            // so a sprite rect of 40 by 30 shows the file written to the world's folder was used.
            File.WriteAllBytes(Path.Combine(w.Dir, "bag.png"), new Texture2D(40, 30).EncodeToPNG());
            GameData.Instance.bagScreenShot = true;
            w.Load(MyScenesConfigs.LevelScenes[4]).Wait(0.2f);
            var girl = Find("Dressup").transform.Find("Princess/Elsa");
            var img = girl.Find("BagImg").GetComponent<Image>();
            Assert.True(img.enabled);
            Assert.Equal(new Vector2(40, 30), img.sprite.rect.size);
            Assert.False(girl.Find("Bag").gameObject.activeSelf);
        }

        [Fact]
        public void FullVersionUnlocksEveryIconBar()
        {
            using var w = new TestWorld();
            // This is the same purchase as in the dessert test, named here through
            // IapPopUp.FullVersionId.
            BillingService.SetOwnedForTest(IapPopUp.FullVersionId, true);
            w.Load(MyScenesConfigs.LevelScenes[4]).Wait(0.2f);
            // Including inactive objects, the dress-up UI holds 21 icon buttons, none of them
            // locked.
            var icons = Get<DressupUiController>("Canvas/LevelUI").GetComponentsInChildren<ToolIconButton>(true);
            Assert.Equal(21, icons.Length);
            Assert.All(icons, i => Assert.False(i.isLocked));
        }
    }
}
