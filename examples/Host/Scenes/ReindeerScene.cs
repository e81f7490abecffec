/*
 * Builds level 3 and the help popup in code. The level builder makes two cameras, with only the
 * orthographic one active, and a "Reindeer" root whose ReindeerPageController receives the View1
 * and View2 sprites; View2 starts inactive. The canvas holds the ReindeerUiController together
 * with the inactive ReindeerUi game panel, whose arrows, hearts, timers and pointer are stored on
 * the page controller. The ReindeerManager is added last and given both controllers.
 */
using QUAROBEX;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    // Level 3: the reindeer. "Reindeer" holds View1 (the talk: Bg1 with its Deer, Lily) and View2 (the balance:
    // Sky, the scrolling Bg2 with Bg3, the deer with level 2's bag, belt, hat and cloak). The Canvas carries the
    // ReindeerUiController: Elsa, the buttons, TalkUI, "ReindeerUi" (the 3D-collider RightBtn/LeftBtn, the hearts,
    // the timer texts and the pointer) and "LevelFinishParticle". Two cameras: orthographic (talk) and perspective.
    public static class ReindeerScene
    {
        public static void Register()
        {
            // The scene name comes from index 2 of MyScenesConfigs.LevelScenes.
            Build.Scene(MyScenesConfigs.LevelScenes[2], () =>
            {
                var cams = Build.Root("Cameras");
                // Both cameras are children of Cameras, so they inherit its z of -10.
                cams.transform.position = new Vector3(0, 0, -10);
                var ortho = Camera("OrthographicCamera", cams.transform);
                var persp = Camera("PerspectiveCamera", cams.transform);
                persp.orthographic = false;
                // The perspective camera starts inactive, so only the orthographic one renders at
                // first; the UI controller holds both.
                persp.gameObject.SetActive(false);

                var root = Build.Root("Reindeer");
                var page = root.AddComponent<ReindeerPageController>();
                var view1 = Build.Go("View1", root.transform);
                page.bg1 = Build.Sprite("Bg1", view1.transform);
                Build.Sprite("Deer", page.bg1.transform, -2, -1);
                var lily = Build.Go("Lily", view1.transform, 1.28f, -1).AddComponent<SkeletonAnimation>();

                var view2 = Build.Go("View2", root.transform);
                view2.SetActive(false);
                page.sky = Build.Sprite("Sky", view2.transform);
                page.bg2 = Build.Sprite("Bg2", view2.transform);
                // BGScroller is set to speed 1 and tile size 10 on Bg2. Bg3 is a child of Bg2
                // offset by -10 in its last position argument, the same 10 as tileSizeZ, so it
                // moves with Bg2.
                var scroller = page.bg2.gameObject.AddComponent<BGScroller>();
                scroller.scrollSpeed = 1;
                scroller.tileSizeZ = 10;
                page.bg3 = Build.Sprite("Bg3", page.bg2.transform, 0, -10);
                page.deer = Build.Go("Deer", view2.transform, 0, -2.34f).transform;
                Build.Go("Body", page.deer).AddComponent<Animator>();
                page.belt = Build.Sprite("Belt", page.deer);
                // HatDown and HatUp share the same offset (0.8, 1) and differ only in draw order
                // as created.
                page.hatDown = Build.Sprite("HatDown", page.deer, 0.8f, 1);
                page.hatUp = Build.Sprite("HatUp", page.deer, 0.8f, 1);
                page.cloakDown = Build.Sprite("CloakDown", page.deer);
                page.cloakUp = Build.Sprite("CloakUp", page.deer);
                // Both forms of the bag start hidden: the 1 by 1 BagImg has its Image disabled,
                // and the Bag sprite's object is inactive.
                page.bagImg = Build.Image("BagImg", page.deer, 0, 0, 1, 1);
                page.bagImg.enabled = false;
                page.bagTransform = Build.Sprite("Bag", page.deer).transform;
                page.bagTransform.gameObject.SetActive(false);

                var canvas = Build.Canvas();
                var ui = canvas.gameObject.AddComponent<ReindeerUiController>();
                ui.orthographicCamera = ortho;
                ui.perspectiveCamera = persp;
                ui.lilyTalk = lily;
                ui.elsaTalk = Build.Image("Elsa", canvas, -141, -100, 300, 500).gameObject.AddComponent<Animator>();
                ui.btnMap = Build.Image("MapBtn", canvas, 560, 100).rectTransform;
                ui.btnStore = Build.Image("StoreBtn", canvas, 440, 100).rectTransform;
                ui.btnMoreGame = Build.Image("MoreGameBtn", canvas, 320, 50).rectTransform;

                var game = Build.Ui("ReindeerUi", canvas, 0, 0, 1280, 720);
                // The game panel starts inactive, so the arrows, hearts, timers and gauge under it
                // are hidden until it is shown.
                game.gameObject.SetActive(false);
                page.rightBtn = Arrow("RightBtn", game, 500);
                page.leftBtn = Arrow("LeftBtn", game, -500);
                page.heart = Build.Ui("Hearts", game, -480, 300, 300, 80);
                // Three hearts at x = -90, 0 and 90, centred in the 300-wide Hearts panel.
                for (int i = 0; i < 3; i++) Build.Image("Heart" + (i + 1), page.heart, -90 + 90 * i, 0, 80, 80);
                page.text = Build.Text("Timer", game, 480, 300);
                page.startTimerText = Build.Text("StartTimer", game, 0, 100);
                page.startTimerText.text = "3";
                // The 10 by 40 pointer is a child of the 200 by 40 Gauge at its centre; the page
                // controller keeps only the pointer's Transform.
                page.pointer = Build.Image("Pointer", Build.Image("Gauge", game, 0, 220, 200, 40).transform, 0, 0, 10, 40).transform;
                Build.Particle("LevelFinishParticle", canvas);
                ui.talkUI = Build.Talk(canvas);

                var mgr = root.AddComponent<ReindeerManager>();
                mgr.pageViewController = page;
                mgr.uiController = ui;
            });

            Build.Prefab("Popup/HelpPopup", () =>
            {
                var p = Prefabs.Popup<HelpPopup>("HelpPopup");
                p.bg = Build.Image("Bg", p.transform, 0, 0, 700, 400);
                return p.gameObject;
            });
        }

        static Camera Camera(string name, Transform parent)
        {
            var g = Build.Go(name, parent);
            // Both cameras get the MainCamera tag. Camera.main looks only at enabled cameras, so
            // while the perspective one is inactive it returns the orthographic one.
            g.tag = "MainCamera";
            return g.AddComponent<Camera>();
        }

        // A button the page controller finds by a ray cast: a 3D BoxCollider named RightBtn/LeftBtn.
        static GameObject Arrow(string name, Transform parent, float x)
        {
            var img = Build.Image(name, parent, x, -250, 150, 150);
            // The 150 by 150 collider matches the image size, with a depth of 1.
            img.gameObject.AddComponent<BoxCollider>().size = new Vector3(150, 150, 1);
            return img.gameObject;
        }
    }
}
