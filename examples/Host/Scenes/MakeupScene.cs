using QUAROBEX;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    // Level 6: Elsa's face close up (world sprites under "Makeup/Elsa"): the eyes the eyeball tool is dropped on,
    // the painter canvases the eyelash, eyeliner, eyeshadow and lipstick tools scribble over, her hand for the
    // nail tool, and what level 5 dressed her in. The nail tool opens "Popup/NailPopup".
    public static class MakeupScene
    {
        public static void Register()
        {
            // LevelScenes[5] is level 6.
            Build.Scene(MyScenesConfigs.LevelScenes[5], () =>
            {
                Build.Camera();
                var canvas = Build.Canvas();
                var root = Build.Root("Makeup");
                var v = root.AddComponent<MakeupController>();
                v.bg = Build.Sprite("Bg", root.transform);
                var elsa = Build.Go("Elsa", root.transform);
                v.princess = elsa.transform;
                var slots = Build.Go("slots", elsa.transform);
                // The slots use the same nested-node layout as in level 5.
                foreach (var s in new[] { "earring", "hair_under", "hair_upper" })
                    Build.Go(s, Build.Go(s, slots.transform).transform).AddComponent<MeshRenderer>();
                // Back hair and back dress start hidden, as in level 5.
                v.hairBack = Hidden(Build.Sprite("HairBack", elsa.transform, 0, 1));
                v.dressBack = Hidden(Build.Sprite("DressBack", elsa.transform, 0, -4));
                v.dress = Build.Sprite("Dress", elsa.transform, 0, -4);
                v.shoes = Build.Sprite("Shoes", elsa.transform, 0, -7);
                v.hairFront = Build.Sprite("HairFront", elsa.transform, 0, 1);
                v.fringeShadow = Build.Sprite("FringeShadow", elsa.transform, 0, 2.5f);
                v.fringe = Build.Sprite("Fringe", elsa.transform, 0, 2.6f);
                // Elsa is not scaled here, so these offsets are plain units from her origin.
                v.leftEarings = Build.Sprite("LeftEarings", elsa.transform, -2.4f, 0);
                v.rightEarings = Build.Sprite("RightEarings", elsa.transform, 2.4f, 0);
                var eyes = Build.Go("Eyes", elsa.transform).transform;
                // The eyes are 0.8x0.8 targets at x ±1.2, y 1.
                v.leftBall = Target("LeftBall", eyes, -1.2f, 1, 0.8f, 0.8f);
                v.rightBall = Target("RightBall", eyes, 1.2f, 1, 0.8f, 0.8f);
                // The eye canvases overlap by 0.1. Eyeliner spans 1.25–1.65, eyelash 1.55–1.95 and
                // eyeshadow 1.85–2.35.
                v.eyelinerCanvas = Painter("EyelinerCanvas", elsa.transform, 1.45f, 3.6f, 0.4f);
                v.eyelashCanvas = Painter("EyelashCanvas", elsa.transform, 1.75f, 3.6f, 0.4f);
                v.eyeshadowCanvas = Painter("EyeshadowCanvas", elsa.transform, 2.1f, 3.6f, 0.5f);
                // The mouth halves span -1.3..-0.9 and -1.75..-1.35, leaving a 0.05 gap between
                // them.
                v.topMouthCanvas = Painter("TopMouth", elsa.transform, -1.1f, 1.6f, 0.4f);
                v.buttomMouthCanvas = Painter("ButtomMouth", elsa.transform, -1.55f, 1.6f, 0.4f);
                var hand = Build.Go("HandTarget", elsa.transform).transform;
                // The nail tool is given HandTarget, the parent of this sprite at (3.5, -2.5).
                Target("Hand", hand, 3.5f, -2.5f, 1.5f, 1.5f);
                v.eyeBallParticle = Build.Particle("EyeBallParticle", root.transform);
                v.mouthParticle = Build.Particle("MouthParticle", root.transform);

                var ui = new LevelUi<MakeupUiController>(canvas);
                var c = ui.Ctrl;
                ui.FirstBar.gameObject.SetActive(false);
                c.talkUI = ui.Talk;
                c.isFinishedShowOtherContent = true;
                // Here Elsa's talk Animator sits on the world Elsa node, not on a canvas Image as
                // in level 5.
                c.elsaTalk = elsa.AddComponent<Animator>();
                // Lily starts hidden at (8, -1).
                c.lilyTalk = Hidden(Build.Go("Lily", root.transform, 8, -1).AddComponent<SkeletonAnimation>());

                // The eyeball tool targets the Eyes parent, which holds both balls.
                var eyeball = ui.AddTool<CollisionTriggerTool>("Eyeball", eyes);
                c.eyeballTool = eyeball;
                c.eyelashTool = Scribble(ui, "Eyelash", v.eyelashCanvas, v, "OnEyelashToolCheckComplete", "eyelash");
                c.eyelinerTool = Scribble(ui, "Eyeliner", v.eyelinerCanvas, v, "OnEyelinerToolCheckComplete", "eyeliner");
                c.eyeshadowTool = Scribble(ui, "Eyeshadow", v.eyeshadowCanvas, v, "OnEyeshadowToolCheckComplete", "eyeshadow");
                var lipstick = ui.AddTool<MultiScribbleTool>("Lipstick");
                // One lipstick drag paints both mouth halves.
                lipstick.painterCanvas = new[] { v.topMouthCanvas, v.buttomMouthCanvas };
                lipstick.onCheckComplete.AddPersistentListener(v, "OnLipstickToolCheckComplete");
                lipstick.startDragVoicePath = "Voice/Level6/lipstick";
                c.mouthTool = lipstick;
                var nail = ui.AddTool<CollisionTriggerTool>("Nail", hand);
                nail.onHover.AddPersistentListener(v, "OnNailToolHover");
                c.nailTool = nail;

                c.eyeballIconsBar = ui.AddIconsBar("EyeballIcons", 4, v, "ChangeEyeBall");
                c.eyelashIconsBar = ui.AddIconsBar("EyelashIcons", 4, v, "ChangeEyelash");
                c.eyelinerIconsBar = ui.AddIconsBar("EyelinerIcons", 4, v, "ChangeEyeliner");
                c.eyeshadowIconsBar = ui.AddIconsBar("EyeshadowIcons", 4, v, "ChangeEyeshadow");
                c.mouthIconsBar = ui.AddIconsBar("MouthIcons", 4, v, "ChangeLipstick");
                eyeball.onHover.AddPersistentListener(v, "OnEyeBallToolHover");
                // Of these tools, only the eyeball's hover is wired to ShowSecondBar here.
                eyeball.onHover.AddPersistentListener(c, "ShowSecondBar", c.eyeballIconsBar);

                var mgr = root.AddComponent<MakeupManager>();
                mgr.pageViewController = v;
                mgr.uiController = c;
            });

            // The nail on Elsa's hand: NailCover/NailColor pictures, the nail's collider (UI layer: stickers stay
            // where it is), the sticker container, the second bar and its three bars opened by the tab buttons.
            Build.Prefab("Popup/NailPopup", () =>
            {
                var p = Prefabs.Popup<NailPopup>("NailPopup");
                var t = p.transform;
                p.bg = Build.Image("Bg", t, 0, 0, 800, 500);
                p.hand = Hidden(Build.Image("Hand", t, 0, 0, 60, 60)).transform;
                p.nailCover = Build.Image("NailCover", t, 100, 0);
                p.nailColor = Build.Image("NailColor", t, 100, 0);
                p.nailColor.enabled = false;
                p.nailCoverCol = Build.Sprite("NailCoverCol", t, 100, 0);
                // The collider is on the UI layer so stickers stay where it is.
                p.nailCoverCol.gameObject.layer = LayerMask.NameToLayer("UI");
                p.nailCoverCol.gameObject.AddComponent<PolygonCollider2D>();
                p.stickerContainer = Build.Go("Stickers", t, -150, -150).transform;
                // The collider sprite and the sticker container are scaled 72, so one local unit
                // covers 72 popup units.
                foreach (var g in new[] { p.nailCoverCol.transform, p.stickerContainer }) g.localScale = new Vector3(72, 72, 1);
                p.secondBar = Build.Ui("SecondBar", t, -330, 0, 150, 500);
                // ScrollBar, Viewport and Content are nested, each 150x450.
                Build.Ui("Content", Build.Ui("Viewport", Build.Ui("ScrollBar", p.secondBar, 0, 0, 150, 450), 0, 0, 150, 450), 0, 0, 150, 450);
                p.nailIconsBar = Icons("ShapeIcons", p, "ChangeNailCover", 120);
                p.colorIconsBar = Icons("ColorIcons", p, "ChangeNailColor", 0);
                p.decorationIconsBar = Icons("StickerIcons", p, "Addsticker", -120);
                return p.gameObject;
            });
        }

        // Four icons calling method(1..4) on the popup (stickers: Addsticker(icon) with a child "Icon" sprite
        // "sticker<n>"), the last locked; a tab button "<name>Btn" that opens the bar.
        static RectTransform Icons(string name, NailPopup p, string method, float tabY)
        {
            // Each bar is built at (2000, 2000), far outside the 800x500 popup, and stays inactive
            // until its tab opens it.
            var bar = Build.Ui(name, p.transform, 2000, 2000, 150, 440);
            for (int i = 1; i <= 4; i++)
            {
                // The icons sit at y 165, 55, -55 and -165: 110 apart, centred in the 440-high
                // bar.
                var icon = Build.Image("Icon" + i, bar, 0, 165 - 110 * (i - 1));
                // Only the first icon gets a Toggle.
                if (i == 1) icon.gameObject.AddComponent<Toggle>();
                var b = icon.gameObject.AddComponent<ToolIconButton>();
                b.index = i;
                // Sticker icons pass the icon object, not its index.
                if (method == "Addsticker")
                {
                    // Each sticker icon gets a blank 50x50 sprite named "sticker<i>".
                    var sprite = Sprite.Create(new Texture2D(50, 50), new Rect(0, 0, 50, 50), new Vector2(0.5f, 0.5f));
                    sprite.name = "sticker" + i;
                    Build.Image("Icon", icon.transform).sprite = sprite;
                    b.onClickObject.AddPersistentListener(p, method);
                }
                else b.onClickIcon.AddPersistentListener(p, method);
                // The fourth icon is the locked one.
                if (i == 4)
                {
                    b.isLocked = true;
                    b.lockIcon = Build.Image("Lock", icon.transform).gameObject;
                }
            }
            bar.gameObject.SetActive(false);
            // The tab name replaces "Icons" with "Btn", so "ShapeIcons" gets "ShapeBtn". Tabs
            // stack at x 330, y 120, 0 and -120.
            Build.Button(name.Replace("Icons", "Btn"), p.transform, 330, tabY, p, "ShowSecondBar", bar);
            return bar;
        }

        /// <summary>
        /// Unlike the other scenes' Hidden, this one takes Components only.
        /// </summary>
        static T Hidden<T>(T c) where T : Component
        {
            c.gameObject.SetActive(false);
            return c;
        }

        // A drop target: a sprite with a BoxCollider2D and a hidden "Indicator" (the tools' hint).
        static SpriteRenderer Target(string name, Transform parent, float x, float y, float w, float h)
        {
            // The w and h given here size the target sprite.
            var sr = Build.Sprite(name, parent, x, y, w, h);
            Build.Go("Indicator", sr.transform).SetActive(false);
            return sr;
        }

        // A painter canvas (its BoxCollider2D is the painted area): width w, height h, at (0, y).
        static RenderTexturePainter Painter(string name, Transform parent, float y, float w, float h) =>
            Build.Sprite(name, parent, 0, y, w, h).gameObject.AddComponent<RenderTexturePainter>();

        static ScribbleTool Scribble(LevelUi<MakeupUiController> ui, string name, RenderTexturePainter canvas,
            MakeupController v, string complete, string voice)
        {
            var t = ui.AddTool<ScribbleTool>(name);
            t.painterCanvas = canvas;
            t.onCheckComplete.AddPersistentListener(v, complete);
            t.startDragVoicePath = "Voice/Level6/" + voice;
            return t;
        }
    }
}
