using QUAROBEX;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    // Level 5: the northern city. Dressup holds the street, the passers-by and Lily (the talk), and the princess
    // (Princess/Elsa, shown after the talk) with her outfit sprites, the fringe painters, the Spine slots the level
    // hides and the targets the tools are dragged onto: Hair (comb), Ears (earrings), Body (dress), Feet (shoes).
    // The princess zooms about the point 5 units above her parent (fixed by ZoomIn's numbers), where the fringe sits;
    // the colour brush is scribbled over the whole hair, which covers the zoomed-in fringe.
    public static class DressupScene
    {
        /// <summary>
        /// LevelScenes is zero-based, so index 4 is level 5.
        /// </summary>
        public static void Register() => Build.Scene(MyScenesConfigs.LevelScenes[4], () =>
        {
            Build.Camera();
            var canvas = Build.Canvas();
            var root = Build.Root("Dressup");
            var v = root.AddComponent<DressupController>();
            var r = root.transform;
            v.bg = Build.Sprite("Bg", r);
            v.bg2 = Build.Sprite("Bg2", r);
            var walkers = Build.Go("Passersby", r, 0, -2).transform;
            // The passers-by group is scaled 1.5 at y -2. Female and Male start hidden at x -6 and
            // 6 inside it.
            walkers.localScale = Vector3.one * 1.5f;
            var female = Hidden(Build.Sprite("Female", walkers, -6)).transform;
            var male = Hidden(Build.Sprite("Male", walkers, 6)).transform;
            // Lily's talk node starts hidden at x 9 under "Lily".
            var lily = Hidden(Build.Go("LilyTalk", Build.Go("Lily", r, 0, -1).transform, 9)).AddComponent<SkeletonAnimation>();

            var girl = Build.Go("Princess", r, -3.5f, -3.05f);
            // The princess stays inactive until the talk is over.
            girl.SetActive(false);
            // Offsets under Elsa are local units at scale 0.48. The fringe canvas at 18.8 lands
            // 18.8 × 0.48 − 3.98 ≈ 5.04 above Princess, which is the zoom point.
            var p = v.princess = Build.Go("Elsa", girl.transform, 0, -3.98f).transform;
            p.localScale = Vector3.one * 0.48f;
            var slots = Build.Go("slots", p).transform;
            // Each slot is two nested nodes of the same name, with the MeshRenderer on the inner
            // one.
            foreach (var slot in new[] { "earring", "hair_under", "hair_upper" })
                Build.Go(slot, Build.Go(slot, slots).transform).AddComponent<MeshRenderer>();
            v.hairBack = Hidden(Build.Sprite("HairBack", p, 0, 17));
            v.dressBack = Hidden(Build.Sprite("DressBack", p, 0, 11));
            v.cloakDown = Build.Sprite("CloakDown", p, 0, 14);
            v.dress = Build.Sprite("Dress", p, 0, 11);
            v.shoes = Build.Sprite("Shoes", p, 0, 6);
            v.belt = Build.Sprite("Belt", p, 0, 12);
            v.cloakUp = Build.Sprite("CloakUp", p, 0, 15);
            v.hairFront = Build.Sprite("HairFront", p, 0, 18);
            v.fringeShadow = Build.Sprite("FringeShadow", p, 0, 18.5f);
            // The fringe canvas and the temp painter share y 18.8 over the hair front (18) and the
            // fringe shadow (18.5).
            v.fringeCanvas = Painter("FringeCanvas", p);
            v.fringeTempPainter = Painter("FringeTemp", p);
            v.fringeTempPainter.gameObject.AddComponent<PaintCompleteChecker>();
            // The temp painter is the colour tool's canvas. It carries the PaintCompleteChecker
            // and starts inactive.
            v.fringeTempPainter.gameObject.SetActive(false);
            v.leftEarings = Build.Sprite("LeftEarings", p, -2.5f, 16.5f);
            v.rightEarings = Build.Sprite("RightEarings", p, 2.5f, 16.5f);
            v.hatDown = Build.Sprite("HatDown", p, 0, 20.5f);
            v.hatUp = Build.Sprite("HatUp", p, 0, 21);
            v.bagTransform = Hidden(Build.Sprite("Bag", p, 3, 10)).transform;
            v.bagImg = Build.Image("BagImg", p, 3, 10);
            // Its own Canvas lets the UI Image draw under the world-space princess.
            v.bagImg.gameObject.AddComponent<Canvas>();
            // At scale 0.02, 50 canvas units span 1 local unit. The Image stays disabled until the
            // bag is shown.
            v.bagImg.rectTransform.localScale = Vector3.one * 0.02f;
            v.bagImg.enabled = false;
            v.hairReplaceParticle = Build.Particle("HairParticle", p);
            v.fringeReplaceParticle = Build.Particle("FringeParticle", p);
            v.earingsReplaceParticle = Build.Particle("EaringsParticle", p);
            v.clothesReplaceParticle = Build.Particle("ClothesParticle", p);
            v.shoesReplaceParticle = Build.Particle("ShoesParticle", p);
            // Target sizes are local units too: the Hair box of 6x6 is about 2.88x2.88 at scale
            // 0.48.
            Transform hair = Target("Hair", p, 18.5f, 6, 6), ears = Target("Ears", p, 17, 6, 5),
                body = Target("Body", p, 11, 6, 8), feet = Target("Feet", p, 6, 4, 2);

            var elsa = Hidden(Build.Image("Elsa", canvas, -800, -100)).gameObject.AddComponent<Animator>();
            var ui = new LevelUi<DressupUiController>(canvas);
            var c = ui.Ctrl;
            ui.FirstBar.gameObject.SetActive(false);
            c.talkUI = ui.Talk;
            c.elsaTalk = elsa;
            c.lilyTalk = lily;
            c.female = female;
            c.male = male;

            var comb = c.combTool = ui.AddTool<CollisionTriggerTool>("Comb", hair);
            // The comb zooms in on drag and out on drop. Its hover goes to OnCombToolHover.
            Zooming(comb, v, "ZoomIn", "ZoomOut").onHover.AddPersistentListener(v, "OnCombToolHover");
            var color = ui.AddTool<ScribbleTool>("Color");
            c.colorTool = color;
            color.painterCanvas = v.fringeTempPainter;
            color.onBeginDrag.AddPersistentListener(v, "OnColoringToolBeginDrag");
            // The colour tool uses ZoomIn1/ZoomOut1, not ZoomIn/ZoomOut.
            color.onBeginDrag.AddPersistentListener(v, "ZoomIn1");
            color.onCheckComplete.AddPersistentListener(v, "OnColoringToolCheckComplete");
            color.onEndDrag.AddPersistentListener(v, "ZoomOut1");
            // The earrings zoom the same way as the comb. Dress and shoes do not zoom.
            c.earingTool = Zooming(ui.AddTool<CollisionTriggerTool>("Earings", ears), v, "ZoomIn", "ZoomOut");
            c.dressTool = ui.AddTool<CollisionTriggerTool>("Dress", body);
            c.shoesTool = ui.AddTool<CollisionTriggerTool>("Shoes", feet);

            c.hairIconsBar = ui.AddIconsBar("HairIcons", 4, v, "ChangeHairStyle");
            c.coloringIconsBar = ui.AddIconsBar("ColorIcons", 4, v, "ChangeColor");
            c.earingIconsBar = ui.AddIconsBar("EaringIcons", 4, v, "ChangeEarings");
            // The dress bar has five icons; the others have four.
            c.dressIconsBar = ui.AddIconsBar("DressIcons", 5, v, "ChangeDress");
            c.shoesIconsBar = ui.AddIconsBar("ShoesIcons", 4, v, "ChangeShoes");
            // Earrings, dress and shoes: their hover handlers put variant 1 on; the scene opens their bars.
            OpensBar(c.earingTool, v, "OnEaringsToolHover", c, c.earingIconsBar);
            OpensBar(c.dressTool, v, "OnDressToolHover", c, c.dressIconsBar);
            OpensBar(c.shoesTool, v, "OnShoesToolHover", c, c.shoesIconsBar);

            var mgr = root.AddComponent<DressupManager>();
            mgr.pageViewController = v;
            mgr.uiController = c;
        });

        /// <summary>
        /// This accepts a GameObject or a Component. Any other Object type throws
        /// InvalidCastException on the cast.
        /// </summary>
        static T Hidden<T>(T c) where T : Object
        {
            ((object)c as GameObject ?? ((Component)(object)c).gameObject).SetActive(false);
            return c;
        }

        // A fringe canvas: the painted area is its BoxCollider2D, over the front of the hair.
        static RenderTexturePainter Painter(string name, Transform princess)
        {
            var sr = Build.Sprite(name, princess, 0, 18.8f);
            // The 4x2 collider is the painted area, about 1.92x0.96 at the princess's 0.48 scale.
            sr.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(4, 2);
            return sr.gameObject.AddComponent<RenderTexturePainter>();
        }

        // A tool's drop target on the princess: a BoxCollider2D with a hidden "Indicator" (the zoom tips).
        static Transform Target(string name, Transform princess, float y, float w, float h)
        {
            var g = Build.Go(name, princess, 0, y);
            g.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
            // The indicator starts hidden.
            Hidden(Build.Sprite("Indicator", g.transform));
            return g.transform;
        }

        static CollisionTriggerTool Zooming(CollisionTriggerTool t, DressupController v, string zoomIn, string zoomOut)
        {
            t.onBeginDrag.AddPersistentListener(v, zoomIn);
            t.onEndDrag.AddPersistentListener(v, zoomOut);
            return t;
        }

        static void OpensBar(BaseTool tool, DressupController v, string hover, DressupUiController c, RectTransform bar)
        {
            // This cast throws unless the tool is a CollisionTriggerTool. All three callers pass
            // one.
            var t = (CollisionTriggerTool)tool;
            t.onHover.AddPersistentListener(v, hover);
            // The bar to open is passed as the listener's argument.
            t.onHover.AddPersistentListener(c, "ShowSecondBar", bar);
        }
    }
}
