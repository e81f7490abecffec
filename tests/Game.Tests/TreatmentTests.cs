/*
 * Plays the fourth level scene (index 3) through TestWorld, once with a saved bag image and once
 * without. Both tests build the world without a scene so GameData fields and files in the temp
 * folder are set before Load. The first test walks every tool in order and checks the map unlock.
 * The second checks only which bag, belt and hat sprites the scene shows.
 */
using System.IO;
using System.Linq;
using QUAROBEX;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class TreatmentTests
    {
        const string Tools = "Canvas/LevelUI/FirstBar/Tools/", Lily = "Treatment/Lily/";

        /// <summary>
        /// For example, Drag("Towel", "Water/Water1", "2") gives "drag
        /// Canvas/LevelUI/FirstBar/Tools/Towel Treatment/Lily/Water/Water1 2"; with no rest the
        /// line ends in a space.
        /// </summary>
        static string Drag(string tool, string target, string rest = "") => $"drag {Tools}{tool} {Lily}{target} {rest}";

        [Fact]
        public void PlayThroughTreatsEveryWoundStitchesTheHolesAndUnlocksLevelFive()
        {
            using var w = new TestWorld();
            GameData.Instance.bagScreenShot = true;
            // The 40-pixel width lets the assertion below tell this file's image from any other
            // bag sprite.
            File.WriteAllBytes(Path.Combine(w.Dir, "bag.png"), new Texture2D(40, 30).EncodeToPNG());
            w.Load(MyScenesConfigs.LevelScenes[3]).Wait(0.5f);
            var bag = TestWorld.Get<Image>(Lily + "BagImg");
            Assert.True(bag.enabled && bag.sprite.texture.width == 40);
            Assert.Equal("strap1", TestWorld.Get<SpriteRenderer>(Lily + "Belt").sprite.name);

            // A tweezers drag with no destination leaves Shard1 in place at full scale and the
            // plate still hidden.
            w.Run("next", "next", "next", Drag("Tweezers", "Shards/Shard1"), "wait 0.5");
            var shard1 = TestWorld.Find(Lily + "Shards/Shard1");
            Assert.True(shard1.GetComponent<Collider2D>().enabled && shard1.transform.localScale.x == 1);
            var plate = TestWorld.Find("Treatment").transform.Find("Plate");
            Assert.False(plate.gameObject.activeSelf);
            for (int i = 1; i <= 4; i++) w.Run(Drag("Tweezers", "Shards/Shard" + i, "Treatment/Plate"), "wait 0.5");
            // Inactive renderers are included and the first one found is skipped, leaving the four
            // ice sprites in order.
            Assert.Equal(new[] { "ice1", "ice2", "ice3", "ice4" }, plate.GetComponentsInChildren<SpriteRenderer>(true).Skip(1).Select(s => s.sprite.name));
            for (int i = 1; i <= 3; i++) w.Run(Drag("Towel", "Water/Water" + i, "2"), "wait 0.5");
            Assert.Empty(TestWorld.Find(Lily + "Water").GetComponentsInChildren<SpriteRenderer>());
            for (int i = 1; i <= 3; i++) w.Run(Drag("Needle", "Holes/hole" + i), "wait 4");
            // The trace length is saved so only particles from the medicine drags are counted:
            // three wounds, three particles.
            int traced = w.Trace.Count;
            for (int i = 1; i <= 3; i++) w.Run(Drag("Medicine", "Wounds/Wound" + i), "wait 0.5");
            Assert.Equal(3, w.Trace.Skip(traced).Count(l => l == "particle: StepParticle(Clone)"));
            w.Run(Drag("Herb", "Knee"));
            // The neck stays blocked until the herb popup's button is tapped.
            Assert.False(TestWorld.Get<Collider2D>(Lily + "Neck").enabled);
            w.Run("tap Canvas/HerbPopup(Clone)/HerbBtn", "wait 1");
            Assert.True(TestWorld.Get<Collider2D>(Lily + "Neck").enabled);
            w.Run(Drag("Necklace", "Neck"), "next");
            Assert.True(TestWorld.Get<MeshRenderer>(Lily + "slots/xl/xl").enabled);
            Assert.Empty(TestWorld.Find(Lily + "Wounds").transform.Cast<Transform>());
            Assert.Equal(new[] { "hole1_4", "hole2_4", "hole3_4" },
                TestWorld.Find(Lily + "Holes").GetComponentsInChildren<SpriteRenderer>().Select(s => s.sprite.name));
            w.Run("next");
            Assert.True(w.Until(() => w.Scene == "MapScene", 10));
            Assert.Equal(5, PlayerPrefs.GetInt("UnlockMapLevel"));
            // Six tools were used, and six toolDone lines are expected.
            Assert.Equal(6, w.Trace.Count(l => l.StartsWith("log: toolDone")));
        }

        [Fact]
        public void WithoutASavedBagTheSceneBagShowsAndTheChosenBeltAndHat()
        {
            using var w = new TestWorld();
            // Index 2 shows up as the "2" suffix on all three sprite names below.
            GameData.Instance.beltIndex = 2;
            GameData.Instance.hatIndex = 2;
            w.Load(MyScenesConfigs.LevelScenes[3]).Wait(0.5f);
            Assert.NotNull(TestWorld.Find(Lily + "Bag"));
            // No bag.png was written, so the image stays off and the scene's own Bag object
            // remains.
            Assert.False(TestWorld.Get<Image>(Lily + "BagImg").enabled);
            Assert.Equal(new[] { "strap2", "hat_down2", "hat_up2" },
                new[] { "Belt", "HatDown", "HatUp" }.Select(n => TestWorld.Get<SpriteRenderer>(Lily + n).sprite.name));
        }
    }
}
