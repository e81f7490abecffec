/*
 * Builds level 2 and its two popups in code: Register gives Build.Scene one builder for the level,
 * and Build.Prefab one builder each for BagPopup and MapPopup. The level builder fills
 * PackageViewController fields with sprites under ElsaTalk, adds five drag tools to the LevelUi
 * bar with one target each, and adds the PackageManager last, after both controllers are filled.
 * Hover handlers, tab buttons and popup icons are bound by method names passed as strings, so
 * those strings must match the receiving methods.
 */
using QUAROBEX;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    // Level 2: Elsa packs. Scene/Elsa/ElsaTalk holds the belt, the "Bag" node the finished bag goes under, the rope,
    // hat, cloak and map she gets, and the tools' targets. The level UI is "Canvas/Left_Anchor" (the name
    // OtherToolsEnable looks up, with FirstBar/Circle); only the bag tool is lit until the bag is done.
    // Popups: "Popup/BagPopup" (paint, lines, figure, stickers) and "Popup/MapPopup" (scrub three regions).
    public static class PackageScene
    {
        public static void Register()
        {
            // The scene name comes from index 1 of MyScenesConfigs.LevelScenes, the second level.
            Build.Scene(MyScenesConfigs.LevelScenes[1], () =>
            {
                Build.Camera();
                var canvas = Build.Canvas();
                var scene = Build.Root("Scene");
                var v = scene.AddComponent<PackageViewController>();
                v.bg = Build.Sprite("Bg", scene.transform);
                v.front = Build.Sprite("Front", scene.transform);
                var elsa = Build.Go("ElsaTalk", Build.Go("Elsa", scene.transform).transform, -2).transform;
                v.belt = Build.Sprite("Belt", elsa, 0.3f, -0.3f);
                Build.Go("Bag", elsa);
                v.rope = Hidden(Build.Sprite("Rope", elsa, -0.5f, 0)).transform;
                v.hatUp = Build.Sprite("HatUp", elsa, 0, 2.2f);
                v.hatDown = Build.Sprite("HatDown", elsa, 0, 2);
                v.cloakUp = Build.Sprite("CloakUp", elsa, 0, 0.8f);
                v.cloakDown = Build.Sprite("CloakDown", elsa, 0, 0.4f);
                v.map = Hidden(Build.Sprite("Map", elsa, 1, 1)).transform;
                v.hatReplaceParticle = Build.Particle("HatParticle", elsa);
                var targets = Build.Go("Targets", elsa).transform;
                var lily = Build.Go("Lily", scene.transform, 2).AddComponent<SkeletonAnimation>();

                // The root is renamed to "Left_Anchor" so it can be found by that name, and it is
                // moved 640 to the left, half of the 1280-wide canvas.
                var ui = new LevelUi<PackageUiController>(canvas);
                ui.Root.name = "Left_Anchor";
                ui.Root.anchoredPosition = new Vector2(-640, 0);
                var c = ui.Ctrl;
                c.talkUI = ui.Talk;
                c.elsaTalk = elsa.gameObject.AddComponent<Animator>();
                c.lilyTalk = lily;
                c.isFinishedShowOtherContent = true;
                var circle = Build.Ui("Circle", ui.FirstBar, 0, 0, 150, 700);
                // These three arrays run in parallel by index: names[i] names the tool and its
                // "<name>Place" target, and (tx[i], ty[i]) is that target's offset under Targets,
                // e.g. Hat at (0, 2.3).
                string[] names = { "Bag", "Rope", "Cloak", "Hat", "Map" };
                float[] tx = { 1, -1, 0, 0, 1.2f }, ty = { -0.5f, -0.5f, 0.5f, 2.3f, 1.4f };
                var tools = new CollisionTriggerTool[5];
                for (int i = 0; i < 5; i++)
                {
                    // Each tool's circle is stacked downwards by 110: y = 250 - 110 * i gives 250,
                    // 140, 30, -80, -190.
                    var bg = Build.Image("Circle" + (i + 1), circle, 0, 250 - 110 * i);
                    var target = Build.Sprite(names[i] + "Place", targets, tx[i], ty[i], 1.2f, 0.8f).transform;
                    var t = tools[i] = ui.AddTool<CollisionTriggerTool>(names[i], target);
                    // Hovers are bound by name to the view, e.g. i = 1 gives "OnRopeToolHover";
                    // index 3 uses its own name.
                    t.onHover.AddPersistentListener(v, i == 3 ? "OnHatToolHovet" : "On" + names[i] + "ToolHover");
                    // Index 0, the bag tool, skips the greying below and stays usable.
                    if (i == 0) continue;
                    // Greyed and not hit by the pointer until OtherToolsEnable.
                    bg.color = Color.gray;
                    t.transform.Find("Image").GetComponent<Image>().color = Color.gray;
                    t.GetComponent<Image>().raycastTarget = false;
                }
                // Only the bag, hat and map tools are kept on the controller; indices 0, 3 and 4
                // must match the order of names.
                c.bagTool = tools[0];
                c.hatTool = tools[3];
                c.mapTool = tools[4];
                c.hatIconsBar = ui.AddIconsBar("HatIcons", 4, v, "ChangeHat");
                // The capture rect is built and then deactivated; the controller keeps its
                // ScreenCaptureRect while it is inactive.
                var capture = Build.Ui("CaptureRect", canvas, 100, 0, 400, 400);
                c.screenCaptureRect = capture.gameObject.AddComponent<ScreenCaptureRect>();
                capture.gameObject.SetActive(false);

                var mgr = scene.AddComponent<PackageManager>();
                mgr.pageViewController = v;
                mgr.uiController = c;
            });

            Build.Prefab("Popup/BagPopup", () =>
            {
                var p = Prefabs.Popup<BagPopup>("BagPopup");
                var r = p.transform;
                p.secondBar = Build.Ui("SecondBar", r, -330, 0, 120, 480);
                // ScrollBar, Viewport and Content are nested under SecondBar, all 120 by 480; no
                // field holds them.
                Build.Ui("Content", Build.Ui("Viewport", Build.Ui("ScrollBar", p.secondBar, 0, 0, 120, 480), 0, 0, 120, 480), 0, 0, 120, 480);
                // The bag in canvas units: BagPopup.OnClose copies this node into the scene at scale 0.00775.
                var bag = Build.Go("Bag", r, 100, 0).transform;
                p.bagPainter = Painter("BagPainter", bag);
                // This single line puts the base painter on the UI layer; the temp and line
                // painters stay on their default layer.
                p.bagPainter.gameObject.layer = LayerMask.NameToLayer("UI");   // stickers dropped off it are removed
                p.bagTempPainter = Painter("BagTempPainter", bag);
                p.linePainter = Painter("LinePainter", bag);
                p.belt = Build.Sprite("Belt", bag, 0, 120);
                p.figure = Build.Sprite("Figure", bag, 0, -60);
                p.stickerContainer = Build.Go("Stickers", bag).transform;
                // With a scale of 100, a sticker at local position 1 sits 100 canvas units from
                // the bag's centre.
                p.stickerContainer.localScale = new Vector3(100, 100, 1);
                p.hand = Hidden(Build.Go("Hand", r)).transform;
                p.pigmentIconsBar = Bar(p, "PigmentIcons", 4, "OnChangeBagPainterTex");
                p.lineColorIconsBar = Bar(p, "LineIcons", 6, "OnChangePaintLineColor");
                p.figureIconsBar = Bar(p, "FigureIcons", 3, "OnChangeFigure");
                // A null method sends Bar down its sticker branch.
                p.stickerIconsBar = Bar(p, "StickerIcons", 4, null);
                string[] tabs = { "PigmentTab", "LineTab", "FigureTab", "StickerTab" };
                RectTransform[] bars = { p.pigmentIconsBar, p.lineColorIconsBar, p.figureIconsBar, p.stickerIconsBar };
                // The four tabs run along y = 210 at x = -200, -90, 20, 130, and each passes its
                // own bar to ShowSecondBar; DeleteBtn continues the row at 240.
                for (int i = 0; i < 4; i++) Build.Button(tabs[i], r, -200 + 110 * i, 210, p, "ShowSecondBar", bars[i]);
                Build.Button("DeleteBtn", r, 240, 210, p, "Delete");
                return p.gameObject;
            });

            Build.Prefab("Popup/MapPopup", () =>
            {
                var p = Prefabs.Popup<MapPopup>("MapPopup");
                p.map = Build.Sprite("Map", p.transform, 0, 0, 600, 400);
                var painter = p.map.gameObject.AddComponent<RenderTexturePainter>();
                // Three regions at x = -200, 0 and 200, each with a 200 by 400 collider, so
                // together they span the 600 by 400 map.
                for (int i = 0; i < 3; i++)
                {
                    var region = Build.Go("Region" + (i + 1), p.map.transform, -200 + 200 * i);
                    region.AddComponent<BoxCollider2D>().size = new Vector2(200, 400);
                    region.AddComponent<PaintCheckerFromTexture>();
                }
                var rt = Build.Ui("Tool", p.transform, 0, -220);
                rt.gameObject.AddComponent<Image>();
                Build.Image("Image", rt);
                // The scribble tool drags its own RectTransform and paints on the map's
                // RenderTexturePainter.
                p.tool = rt.gameObject.AddComponent<ScribbleCleanTool>();
                p.tool.drager = rt.gameObject.AddComponent<UGUIDrag>();
                p.tool.drager.dragTarget = rt;
                p.tool.painterCanvas = painter;
                p.hand = Hidden(Build.Ui("Hand", p.transform, 0, 0, 60, 60));
                return p.gameObject;
            });
        }

        /// <summary>
        /// o must be a Component or a GameObject; for anything else, or for null, both casts give
        /// null and the SetActive call throws.
        /// </summary>
        static T Hidden<T>(T o) where T : Object
        {
            ((o as Component)?.gameObject ?? o as GameObject).SetActive(false);
            return o;
        }

        /// <summary>
        /// All three bag painters are 300 by 300 sprites centred on the bag, created in the order
        /// the popup builder calls this.
        /// </summary>
        static RenderTexturePainter Painter(string name, Transform bag) =>
            Build.Sprite(name, bag, 0, 0, 300, 300).gameObject.AddComponent<RenderTexturePainter>();

        // An icons bar of the popup (inactive until ShowSecondBar): icons call method(1..n), the last is locked;
        // without a method they are sticker icons ("Icon" child with a sprite) calling Addsticker(icon).
        static RectTransform Bar(BagPopup p, string name, int n, string method)
        {
            // The bar is parked at (2000, 2000) and is 100 tall per icon.
            var bar = Build.Ui(name, p.transform, 2000, 2000, 100, 100 * n);
            for (int i = 1; i <= n; i++)
            {
                // Icons are centred on the bar: for n = 4, y = 50 * 5 - 100 * i gives 150, 50,
                // -50, -150.
                var icon = Build.Image("Icon" + i, bar, 0, 50 * (n + 1) - 100 * i);
                // Only the first icon gets a Toggle.
                if (i == 1) icon.gameObject.AddComponent<Toggle>();
                var b = icon.gameObject.AddComponent<ToolIconButton>();
                b.index = i;
                if (method != null) b.onClickIcon.AddPersistentListener(p, method);
                else
                {
                    // Each sticker icon gets a blank 100 by 100 texture sprite named "sticker" +
                    // i.
                    var s = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
                    s.name = "sticker" + i;
                    Build.Image("Icon", icon.transform).sprite = s;
                    b.onClickObject.AddPersistentListener(p, "Addsticker");
                }
                if (i == n)
                {
                    b.isLocked = true;
                    b.lockIcon = Build.Image("Lock", icon.transform).gameObject;
                }
            }
            bar.gameObject.SetActive(false);
            return bar;
        }
    }
}
