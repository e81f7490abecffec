using Common.Toolkit;
using QUAROBEX;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    // Level 4: Lily hurt by ice. "Treatment" holds the background, the plate (hidden until the tweezers are
    // picked up) and Lily, who wears the level 2 outfit and carries every target of the six tools: four ice
    // shards, three water marks, three holes (stitch points p1..p6), three wounds (child "Medicine"), the
    // knee for the herb and the neck for the necklace (slots/xl/xl). Elsa stands on the Canvas.
    // The herb tool opens "Popup/HerbPopup" (button "HerbBtn").
    public static class TreatmentScene
    {
        // After the talk Lily stands at (0.3, -12.8) scaled 1.8: targets are placed by where they then show.
        const float LilyX = 0.3f, LilyY = -12.8f, Zoom = 1.8f;

        public static void Register()
        {
            Build.Scene(MyScenesConfigs.LevelScenes[3], () =>
            {
                Build.Camera();
                var canvas = Build.Canvas();
                var root = Build.Root("Treatment");
                var c = root.AddComponent<TreatmentController>();
                c.bg1 = Build.Sprite("Bg", root.transform);
                c.plate = Build.Sprite("Plate", root.transform, -3.5f, -2.5f, 2, 1.2f).gameObject.AddComponent<Plate>();
                c.plate.gameObject.SetActive(false);
                c.moveingSprite = Art("tweezers_ice");

                var lily = Build.Go("Lily", root.transform, 10, -2.8f);
                lily.transform.localScale = new Vector3(0.6f, 0.6f, 1);
                c.Lily = lily.AddComponent<Animator>();
                c.Lily.Play("huxi hurt");
                Transform l = lily.transform;
                c.cloakDown = Build.Sprite("CloakDown", l, 0, 5);
                c.belt = Build.Sprite("Belt", l, 0, 4);
                c.bagTransform = Build.Sprite("Bag", l, 0.8f, 4).transform;
                c.bagTransform.gameObject.SetActive(false);
                c.bagImg = Build.Image("BagImg", l, 0.8f, 4, 0.01f, 0.01f);
                c.bagImg.enabled = false;
                c.cloakUp = Build.Sprite("CloakUp", l, 0, 6);
                c.hatDown = Build.Sprite("HatDown", l, 0, 9);
                c.hatUp = Build.Sprite("HatUp", l, 0, 9.5f);
                Build.Go("xl", Build.Go("xl", Build.Go("slots", l).transform).transform).AddComponent<MeshRenderer>().enabled = false;

                c.colTarget = Build.Go("Shards", l).transform;
                for (int i = 0; i < 4; i++) Target("Shard" + (i + 1), c.colTarget, 4 + i, 3 + 0.3f * (i % 2), 0.4f).sprite = Art("ice" + (i + 1));
                var water = Build.Go("Water", l).transform;
                for (int i = 0; i < 3; i++) Target("Water" + (i + 1), water, 4 + 1.5f * i, 1.5f, 0.8f);
                var holes = Build.Go("Holes", l).transform;
                for (int i = 0; i < 3; i++)
                {
                    var hole = Target("hole" + (i + 1), holes, 4 + 1.5f * i, 0, 0.8f);
                    hole.sprite = Art(hole.name);
                    for (int p = 0; p < 6; p++) Build.Go("p" + (p + 1), hole.transform, -0.15f + 0.06f * p, p % 2 == 0 ? 0.08f : -0.08f);
                }
                var wounds = Build.Go("Wounds", l).transform;
                for (int i = 0; i < 3; i++)
                    Build.Sprite("Medicine", Target("Wound" + (i + 1), wounds, 4 + 1.5f * i, -1.5f, 0.8f).transform).gameObject.SetActive(false);
                var knee = Target("Knee", l, 4, -3, 0.8f).transform;
                var neck = Target("Neck", l, 5.5f, 4.3f, 0.8f).transform;

                var elsa = Build.Image("Elsa", canvas, -800, -100).gameObject.AddComponent<Animator>();
                var ui = new LevelUi<TreatmentUiController>(canvas);
                var u = ui.Ctrl;
                ui.FirstBar.gameObject.SetActive(false);
                u.talkUI = ui.Talk;
                u.isFinishedShowOtherContent = true;
                u.elsaTalk = elsa;
                u.lilyTalk = c.Lily;
                var tweezers = Tool(ui, "Tweezers", c.colTarget, c, "OnTweezersToolHover");
                tweezers.tool_default_Image = tweezers.transform.Find("Image").GetComponent<Image>();
                tweezers.tool_default_Image.sprite = Art("tweezers");
                tweezers.onBeginDrag.AddPersistentListener(c, "OnTweezersToolBegin");
                tweezers.onEndDrag.AddPersistentListener(c, "OnTweezersToolEnd");
                Tool(ui, "Towel", water, c, "OnTowelToolHover");
                Tool(ui, "Needle", holes, c, "OnNeedleToolHover");
                Tool(ui, "Medicine", wounds, c, "OnMedicineToolHover");
                u.herbTool = Tool(ui, "Herb", knee, c, "OnHerbToolHover");
                Tool(ui, "Necklace", neck, c, "OnNecklaceToolHover");

                var mgr = root.AddComponent<TreatmentManager>();
                mgr.pageViewController = c;
                mgr.uiController = u;
            });

            Build.Prefab("Popup/HerbPopup", () =>
            {
                var p = Prefabs.Popup<HerbPopup>("HerbPopup");
                p.btnHerb = Build.Button("HerbBtn", p.transform, 0, -60);
                return p.gameObject;
            });
        }

        // A target on Lily placed by its zoomed world position (wx, wy), with a collider of world size s.
        static SpriteRenderer Target(string name, Transform parent, float wx, float wy, float s) =>
            Build.Sprite(name, parent, (wx - LilyX) / Zoom, (wy - LilyY) / Zoom, s / Zoom, s / Zoom);

        // A picture that the scene file would reference (not loaded by the scripts).
        static Sprite Art(string name)
        {
            var s = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }

        static CollisionTriggerTool Tool(LevelUi<TreatmentUiController> ui, string name, Transform targets, Object ctrl, string hover)
        {
            var t = ui.AddTool<CollisionTriggerTool>(name, targets);
            t.onHover.AddPersistentListener(ctrl, hover);
            return t;
        }
    }
}
