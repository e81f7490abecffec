/*
 * Builds the level map scene in code. Register hands Build.Scene a builder that makes the camera,
 * the canvas, a "Map" root carrying the MapPageViewController with seven greyed node sprites, and
 * a MapUI panel with three buttons. The MapPageManager is added last on the same root and given
 * both controllers. Clicks reach the view through a SpriteLayerInputManager bound to OnClick by
 * name.
 */
using QUAROBEX;
using UnityEngine;

namespace Host.Scenes
{
    // The level map: seven nodes "Lv1".."Lv7" (locked look: grey, collider off), the sign, and the Home/Store/More buttons.
    public static class MapScene
    {
        /// <summary>
        /// World positions of the level nodes, in order: index i becomes node "Lv" + (i + 1), so
        /// index 0 is Lv1 at (-6.5, -3) and index 6 is Lv7 at (6.4, 1.2).
        /// </summary>
        static readonly Vector2[] Nodes = { new Vector2(-6.5f, -3f), new Vector2(-4.5f, -1.2f), new Vector2(-2.2f, -2.6f),
            new Vector2(0f, -0.8f), new Vector2(2.2f, -2.4f), new Vector2(4.4f, -0.6f), new Vector2(6.4f, 1.2f) };

        public static void Register() => Build.Scene("MapScene", () =>
        {
            Build.Camera();
            var canvas = Build.Canvas();
            var map = Build.Root("Map");
            var view = map.AddComponent<MapPageViewController>();
            view.container = Build.Go("Container", map.transform).transform;
            view.bg = Build.Sprite("Bg", view.container);
            view.roadLvs = Build.Go("RoadLvs", view.container).transform;
            for (int i = 0; i < Nodes.Length; i++)
            {
                var node = Build.Sprite("Lv" + (i + 1), view.roadLvs, Nodes[i].x, Nodes[i].y, 1, 1);
                node.color = Color.gray;
                node.GetComponent<Collider2D>().enabled = false;
            }
            view.sign = Build.Sprite("Sign", view.container).transform;
            view.togetherParticle = Build.Particle("TogetherParticle", view.container);
            // The handler is bound by method name as a string, so renaming the view's OnClick
            // would not fail to compile.
            map.AddComponent<SpriteLayerInputManager>().onClick.AddPersistentListener(view, "OnClick");

            var ui = Build.Ui("MapUI", canvas, 0, 0, 1280, 720).gameObject.AddComponent<MapUIController>();
            ui.btnHome = Button("HomeBtn", ui.transform, -560);
            ui.btnStore = Button("StoreBtn", ui.transform, 440);
            ui.btnMoreGame = Button("MoreGameBtn", ui.transform, 560);
            var mgr = map.AddComponent<MapPageManager>();
            mgr.viewController = view;
            mgr.uiController = ui;
        });

        /// <summary>
        /// Every button sits at y = 300; only x varies, e.g. -560 for Home on the left, 440 and 560
        /// for Store and More on the right.
        /// </summary>
        static UIEffect Button(string name, Transform parent, float x)
        {
            var img = Build.Image(name, parent, x, 300);
            return img.gameObject.AddComponent<UIEffect>();
        }
    }
}
