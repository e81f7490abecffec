/*
 * Builds level 1 and its candle popup in code. The level builder puts Elsa, Lily, the background
 * and an inactive GameLayer on the canvas, then gives TidyRoomUiController the hidden pieces that
 * the tools later show. Each of the five tools is bound by name to SceneMove, its own hover
 * handler and SceneMoveBack. The popup builder makes five candle targets and a CollisionStayTool
 * whose place-in, place-out and stay events are bound by name to the CandlePopup.
 */
using QUAROBEX;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    // Level 1: Elsa's room. Bg/GameLayer (shown after the talk) holds the bed, cup place and candles the five
    // tools are dragged onto, and what they show: quilt, blanket, curtain, cup (+ hint hand), candle light, dark mask.
    // The candle tool opens "Popup/CandlePopup": five candles to snuff with its own "Candle" tool (a stay tool).
    public static class TidyRoomScene
    {
        public static void Register()
        {
            // The scene name comes from index 0 of MyScenesConfigs.LevelScenes, the first level.
            Build.Scene(MyScenesConfigs.LevelScenes[0], () =>
            {
                Build.Camera();
                var canvas = Build.Canvas();
                var bg = Build.Image("Bg", canvas, 0, 0, 1280, 720);
                var layer = Build.Ui("GameLayer", bg.transform, 0, 0, 1280, 720);
                layer.gameObject.SetActive(false);
                var elsa = Build.Image("Elsa", canvas, -800, -100).gameObject.AddComponent<Animator>();
                var lily = Build.Ui("Lily", canvas, 800, -100).gameObject.AddComponent<SkeletonGraphic>();

                var ui = new LevelUi<TidyRoomUiController>(canvas);
                var c = ui.Ctrl;
                // The tools' bar starts hidden, as GameLayer does.
                ui.FirstBar.gameObject.SetActive(false);
                c.talkUI = ui.Talk;
                c.bg = bg;
                c.elsaTalk = elsa;
                c.lilyTalk = lily;
                c.quilt = Hidden(Build.Image("Quilt", layer, 400, -60, 300, 120));
                c.blanket = Hidden(Build.Image("Blanket", layer, 400, -100, 300, 120));
                c.curtain = Hidden(Build.Image("Curtain", layer, 400, 100, 320, 300));
                c.curtainParticle = Build.Particle("CurtainParticle", layer);
                // Each target is an image with a collider of its own size, e.g. the bed is 300 by
                // 200 at (400, -50), over where the quilt and blanket appear.
                var bed = Target("Bed", layer, 400, -50, 300, 200);
                var cupPlace = Target("CupPlace", layer, -300, -150, 100, 100);
                var candles = Target("Candles", layer, -300, 150, 160, 120);
                c.cup = Hidden(Build.Image("Cup", layer, -300, -150)).transform;
                // The liquid is a child of the cup, so it shows and hides with the cup.
                Build.Image("Liquid", c.cup, 0, 0, 80, 80);
                c.hand = Hidden(Build.Image("Hand", layer, 0, 0, 60, 60)).transform;
                c.candleLight = Build.Image("CandleLight", layer, -300, 150, 300, 300).transform;
                c.blackMask = Hidden(Build.Image("BlackMask", layer, 0, 0, 1280, 720)).transform;

                // Pillow, Blanket and Curtain all drop on the bed. Only the curtain tool is stored
                // in a field; the others are kept only by the bar.
                Tool(ui, "Pillow", bed, "OnPillowToolHover");
                Tool(ui, "Blanket", bed, "OnBlanketToolHover");
                c.curtainTool = Tool(ui, "Curtain", bed, "OnCurtainToolHover");
                Tool(ui, "Cup", cupPlace, "OnCupToolHover");
                Tool(ui, "Candle", candles, "OnCandleToolHover");
                // Four curtain icons are bound by name to the controller's ChangeCurtain.
                c.curtainIconsBar = ui.AddIconsBar("CurtainIcons", 4, c, "ChangeCurtain");

                // The manager and the page controller share the "TidyRoom" root; the page
                // controller gets no fields here.
                var mgr = Build.Root("TidyRoom").AddComponent<TidyRoomManager>();
                mgr.pageViewController = mgr.gameObject.AddComponent<TidyRoomPageController>();
                mgr.uiController = c;
            });

            Build.Prefab("Popup/CandlePopup", () =>
            {
                var p = Prefabs.Popup<CandlePopup>("CandlePopup");
                var candles = Build.Ui("Candles", p.transform);
                // Five candles at x = -240, -120, 0, 120, 240, each 60 by 120 with its own
                // collider and hidden Indicator.
                for (int i = 0; i < 5; i++) Target("Candle" + (i + 1), candles, -240 + 120 * i, 40, 60, 120);
                p.timer = Hidden(Build.Image("Timer", p.transform, 0, 0, 60, 60));
                // Named as the first bar's candle tool: its FinishTool is what the level counts.
                var rt = Build.Ui("Candle", p.transform, 0, -180);
                rt.gameObject.AddComponent<Image>();
                Build.Image("Image", rt);
                var tool = rt.gameObject.AddComponent<CollisionStayTool>();
                tool.drager = rt.gameObject.AddComponent<UGUIDrag>();
                tool.drager.dragTarget = rt;
                // The stay tool checks against the children of candles, the five targets just
                // built.
                tool.collidersContainer = candles;
                tool.onPlaceIn.AddPersistentListener(p, "OnPlaceIn");
                tool.onPlaceOut.AddPersistentListener(p, "OnPlaceOut");
                tool.onStay.AddPersistentListener(p, "OnToolStayCollision");
                p.tool = tool;
                return p.gameObject;
            });
        }

        /// <summary>
        /// Unlike PackageScene's Hidden, this one accepts only components; it deactivates the whole
        /// GameObject, not just the component.
        /// </summary>
        static T Hidden<T>(T c) where T : Component
        {
            c.gameObject.SetActive(false);
            return c;
        }

        // A drop target: an Image with a BoxCollider2D of its size and a hidden "Indicator" (the tools' hint).
        static RectTransform Target(string name, Transform parent, float x, float y, float w, float h)
        {
            var img = Build.Image(name, parent, x, y, w, h);
            // The collider is given the same width and height as the image.
            img.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
            // The indicator is returned hidden and is not stored; it exists only as a child named
            // "Indicator".
            Hidden(Build.Image("Indicator", img.transform));
            return img.rectTransform;
        }

        static CollisionTriggerTool Tool(LevelUi<TidyRoomUiController> ui, string name, Transform targets, string hover)
        {
            var t = ui.AddTool<CollisionTriggerTool>(name, targets);
            // Every level tool gets these three bindings: the scene moves at drag start, the hover
            // handler runs, and the scene moves back at drag end.
            t.onBeginDrag.AddPersistentListener(ui.Ctrl, "SceneMove");
            t.onHover.AddPersistentListener(ui.Ctrl, hover);
            t.onEndDrag.AddPersistentListener(ui.Ctrl, "SceneMoveBack");
            return t;
        }
    }
}
