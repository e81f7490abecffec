/*
 * Drives DessertScene, the party level, through TestWorld. GameData indices or a test-owned
 * purchase are set before the scene loads, and scripted Run commands then skip the dialog and
 * drag, tap and finish each decoration tool. The asserts read sprite names off SpriteRenderers on
 * the table and on Elsa, the enabled state of armature slot meshes, the sound lines in the trace,
 * and PlayerPrefs once the game is back on MapScene. Decorate and Sprite build their paths from
 * the const prefixes.
 */
using System.Linq;
using Bones2D;
using Plugins.Billing;
using QUAROBEX;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class DessertTests
    {
        /// <summary>
        /// These are path prefixes joined to object names: Tools holds the tool buttons dragged
        /// onto the table, and Bars the scroll content whose rows are named &lt;tool&gt;Icons.
        /// </summary>
        const string Tools = "Canvas/LevelUI/FirstBar/Tools/", Bars = "Canvas/LevelUI/SecondBar/ScrollBar/Viewport/Content/";
        /// <summary>
        /// These are the scene objects the tools land on and whose sprites the asserts read.
        /// </summary>
        const string Table = "Party/Table/", Elsa = "Party/Elsa/";

        [Fact]
        public void PartyWithTheKeptLookEndsWithTheTeaserAndTheMap()
        {
            using var w = new TestWorld();
            // This is the look kept from earlier levels, and each index picks the sprite number
            // the party shows. For example, dress 3 gives dress3 with back piece dress3_1, eyeball
            // 2 gives eyeball2 on both eyes, and lipstick 4 gives the mouth textures mouthButtom4
            // and mouthTop4.
            var d = GameData.Instance;
            (d.earingsIndex, d.hairIndex, d.fringeIndex, d.dressIndex, d.shoesIndex) = (2, 1, 3, 3, 4);
            (d.eyeballIndex, d.eyelashIndex, d.eyeshadowIndex, d.eyelinerIndex, d.lipstickIndex) = (2, 1, 3, 2, 4);
            w.Load("DessertScene").Wait(1.5f);
            var elsa = TestWorld.Get<Animator>("Party/Elsa");
            Assert.True(elsa.GetCurrentAnimatorStateInfo(0).IsName("Lv7_standby"));
            // Six next steps pass the party's opening, after which the street is hidden and has no
            // children.
            w.Run("next", "next", "next", "next", "next", "next", "wait 1");
            var street = TestWorld.Find("Party").transform.Find("Street");
            Assert.False(street.gameObject.activeSelf);
            Assert.Equal(0, street.childCount);
            // Icon numbers map to sprite suffixes: Fruit 2 fills Fruit1 and Fruit2 and leaves
            // Fruit3 and Fruit4 empty, Food 3 gives food3, Flower 1 gives flower1 and Candelabrum
            // 2 gives candelabrum2.
            Decorate(w, "Fruit", 2);
            Decorate(w, "Food", 3);
            Decorate(w, "Flower", 1);
            Decorate(w, "Candelabrum", 2);
            // The salad is dropped on the first plate with no icon step, so that plate shows salad
            // while the second plate stays empty.
            w.Run("drag " + Tools + "Salad " + Table + "Plates/Plate1", "next", "next");
            var teaser = TestWorld.Get<Text>("Canvas/Black/Teaser");
            // This polls for up to 15 s until the teaser text is typed in full.
            Assert.True(w.Until(() => teaser.text == "Stay tuned to our next app...", 15));
            // Filtering the trace to these two names checks that each sound played once, in this
            // order.
            Assert.Equal(new[] { "sound: type", "sound: ending3" }, w.Trace.Where(l => l is "sound: type" or "sound: ending3"));
            w.Wait(2.2f);
            // 2.2 s later, no AudioSource is still playing the type clip.
            Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), s => s.clip?.name == "type" && s.isPlaying);

            Assert.Equal(new[] { "fruit1", "fruit2", null, null }, Enumerable.Range(1, 4).Select(i => Sprite(Table + "Fruit/Fruit" + i)));
            Assert.Equal(new[] { "food3", "flower1", "candelabrum2", "salad", null },
                new[] { "Food", "Flower", "Candelabrum", "Plates/Plate1", "Plates/Plate2" }.Select(p => Sprite(Table + p)));
            Assert.Equal(new[] { "eyelash1", "eyeshadow3", "eyeliner2", "eyeball2", "eyeball2", "earings2", "earings2", "hairBack",
                "hair1", "fringe3", "fringe_shadow", "dress3", "dress3_1", "shoes4" }, new[] { "Eyelash", "Eyeshadow", "Eyeliner",
                "LeftEyeball", "RightEyeball", "RightEarings", "LeftEarings", "HairBack", "HairFront", "Fringe", "FringeShadow",
                "Dress", "DressBack", "Shoes" }.Select(p => Sprite(Elsa + p)));
            // These armature slot meshes are off while the chosen earring and hair sprites are
            // shown. With no earrings chosen, the next test finds the earring slot on.
            Assert.All(new[] { "earring", "hair_under", "hair_upper" }, s => Assert.False(TestWorld.Get<MeshRenderer>(Elsa + "slots/" + s + "/" + s).enabled));
            var mouths = TestWorld.Get<Armature>("Party/Elsa").slotTextures;
            Assert.Equal(("mouthButtom4", "mouthTop4"), (mouths["mouth1"].name, mouths["mouth2"].name));

            // The level is back on MapScene within 8 s and counts one completion of level 7.
            // UnlockMapLevel reads 1, the default given when it is unset, and no UnlockedMap entry
            // is made.
            Assert.True(w.Until(() => w.Scene == "MapScene", 8));
            Assert.Equal(1, PlayerPrefs.GetInt("LvCompleteCount7"));
            Assert.Equal(1, PlayerPrefs.GetInt("UnlockMapLevel", 1));
            Assert.False(BasePageManager.sharedData.ContainsKey("UnlockedMap"));
        }

        [Fact]
        public void HairWithoutBackLayerAndDressWithoutBackPieceHideThem()
        {
            using var w = new TestWorld();
            (GameData.Instance.hairIndex, GameData.Instance.dressIndex) = (3, 2);
            w.Load("DessertScene").Wait(0.5f);
            var elsa = TestWorld.Find("Party/Elsa").transform;
            // Hair 3 and dress 2 have no back piece, so those objects exist but are inactive, and
            // Transform.Find still reaches them.
            Assert.False(elsa.Find("HairBack").gameObject.activeSelf);
            Assert.False(elsa.Find("DressBack").gameObject.activeSelf);
            // Eyelash and earrings were left unset, so their renderers have no sprite and the
            // earring slot mesh stays on.
            Assert.Equal(new[] { "hair3", "dress2", null, null }, new[] { "HairFront", "Dress", "Eyelash", "LeftEarings" }.Select(p => Sprite(Elsa + p)));
            Assert.True(TestWorld.Get<MeshRenderer>(Elsa + "slots/earring/earring").enabled);
        }

        [Fact]
        public void FullVersionUnlocksTheLastIconOfEveryDecorationBar()
        {
            using var w = new TestWorld();
            BillingService.SetOwnedForTest("full_version", true);
            w.Load("DessertScene").Wait(0.5f);
            // Including inactive objects also counts the icons of bars not shown yet: 16 in all,
            // none locked.
            var icons = TestWorld.Find("Canvas/LevelUI").GetComponentsInChildren<ToolIconButton>(true);
            Assert.Equal(16, icons.Length);
            Assert.DoesNotContain(icons, i => i.isLocked);
        }

        // The tool dropped on its place puts variant 1 there and opens its bar; the icon swaps it, the bar's finish ends the tool.
        static void Decorate(TestWorld w, string name, int icon) =>
            w.Run("drag " + Tools + name + " " + Table + name, "tap " + Bars + name + "Icons/Icon" + icon, "tap Canvas/LevelUI/SecondBar/FinishBtn");

        /// <summary>
        /// This gives null when the renderer has no sprite, which the asserts use for empty places.
        /// </summary>
        static string Sprite(string path) => TestWorld.Get<SpriteRenderer>(path).sprite?.name;
    }
}
