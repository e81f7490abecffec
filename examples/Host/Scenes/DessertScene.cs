using Bones2D;
using QUAROBEX;
using Spine.Unity;
using UnityEngine;

namespace Host.Scenes
{
    // Level 7: the royal party. "Party" holds the castle background, the table (Fruit with four places, Food, Flower,
    // Candelabrum, their particles, two plates for the salad), the street (Bg1, faded away on line 3, hidden after the
    // opening talk), Elsa (the princess: Animator with HarleyAnimator, Bones2D armature and her dress-up/makeup sprites),
    // Joe and Lily. Five tools: fruit, food, flower and candelabrum open their icons bars once used; the salad finishes at once.
    public static class DessertScene
    {
        static readonly string[] Looks = { "Eyelash", "Eyeshadow", "Eyeliner", "LeftEyeball", "RightEyeball", "RightEarings",
            "LeftEarings", "HairBack", "HairFront", "Fringe", "FringeShadow", "Dress", "DressBack", "Shoes" };

        public static void Register() => Build.Scene(MyScenesConfigs.LevelScenes[6], () =>
        {
            Build.Camera();
            var canvas = Build.Canvas();
            var root = Build.Root("Party");
            var v = root.AddComponent<DessertController>();
            v.bg2 = Build.Sprite("Bg2", root.transform);
            v.bg1 = Build.Sprite("Bg1", Build.Go("Street", root.transform).transform);
            var table = Build.Go("Table", root.transform, 0, -1).transform;
            v.fruit = Build.Sprite("Fruit", table, -3, 0, 2, 1).transform;
            for (int i = 1; i <= 4; i++) Build.Sprite("Fruit" + i, v.fruit, -0.75f + 0.5f * (i - 1));
            v.food = Build.Sprite("Food", table, -1, 0, 1.5f, 1);
            v.flower = Build.Sprite("Flower", table, 1, 0.5f, 1, 1);
            v.candelabrum = Build.Sprite("Candelabrum", table, 3, 0.5f, 1, 1.5f);
            v.foodParticle = Build.Particle("FoodParticle", v.food.transform);
            v.flowerParticle = Build.Particle("FlowerParticle", v.flower.transform);
            v.candelabrumParticle = Build.Particle("CandelabrumParticle", v.candelabrum.transform);
            var plates = Build.Go("Plates", table, 0, -1.5f).transform;
            Build.Sprite("Plate1", plates, -1.5f, 0, 1, 0.6f);
            Build.Sprite("Plate2", plates, -4.5f, 0, 1, 0.6f);

            var elsa = Build.Go("Elsa", root.transform, -1.35f, -1.5f);
            var anim = elsa.AddComponent<Animator>();
            elsa.AddComponent<HarleyAnimator>();
            anim.Play("Lv7_intro");   // the intro clip ends in the animation event HarleyAnimator answers (standby)
            anim.SetStateEndEvent("Lv7_intro", "PlayStandby");
            elsa.AddComponent<Armature>();
            v.princess = elsa.transform;
            var slots = Build.Go("slots", elsa.transform).transform;
            foreach (var slot in new[] { "earring", "hair_under", "hair_upper" })
                Build.Go(slot, Build.Go(slot, slots).transform).AddComponent<MeshRenderer>();
            var look = new SpriteRenderer[Looks.Length];
            for (int i = 0; i < Looks.Length; i++) look[i] = Build.Sprite(Looks[i], elsa.transform);
            (v.eyelash, v.eyeshadow, v.eyeliner, v.leftEyeball, v.rightEyeball, v.rightEarings, v.leftEarings) =
                (look[0], look[1], look[2], look[3], look[4], look[5], look[6]);
            (v.hairBack, v.hairFront, v.fringe, v.fringeShadow, v.dress, v.dressBack, v.shoes) =
                (look[7], look[8], look[9], look[10], look[11], look[12], look[13]);
            v.dressBack.gameObject.SetActive(false);

            var ui = new LevelUi<DessertUiController>(canvas);
            var c = ui.Ctrl;
            ui.FirstBar.gameObject.SetActive(false);
            c.talkUI = ui.Talk;
            c.isFinishedShowOtherContent = true;
            c.elsaTalk = anim;
            c.joeTalk = Build.Go("Joe", root.transform, 4, -1.5f).AddComponent<SkeletonAnimation>();
            c.lilyTalk = Build.Go("Lily", root.transform, 1.8f, -1.5f).AddComponent<SkeletonAnimation>();
            c.fruitTool = Tool(ui, v, "Fruit", v.fruit, "OnFruitToolHover", c.fruitIconsBar = ui.AddIconsBar("FruitIcons", 4, v, "ChangeFruit"));
            c.foodTool = Tool(ui, v, "Food", v.food.transform, "OnFoodToolHover", c.foodIconsBar = ui.AddIconsBar("FoodIcons", 4, v, "ChangeFood"));
            c.flowerTool = Tool(ui, v, "Flower", v.flower.transform, "OnFlowerToolHover", c.flowerIconsBar = ui.AddIconsBar("FlowerIcons", 4, v, "ChangeFlower"));
            c.candelabrumTool = Tool(ui, v, "Candelabrum", v.candelabrum.transform, "OnCandelabrumToolHover",
                c.candelabrumIconsBar = ui.AddIconsBar("CandelabrumIcons", 4, v, "ChangeCandelabrum"));
            Tool(ui, v, "Salad", plates, "OnSaladToolHover", null);

            // The closing black screen (faded in from clear) and the teaser text typed on it.
            c.black = Build.Image("Black", canvas, 0, 0, 1280, 720);
            c.black.color = new Color(0, 0, 0, 0);
            Build.Text("Teaser", c.black.transform).gameObject.AddComponent<TypewriterEffect>();
            c.black.gameObject.SetActive(false);

            var mgr = root.AddComponent<DessertManager>();
            mgr.pageViewController = v;
            mgr.uiController = c;
        });

        // A tool dropped on the colliders under targets; one with an icons bar opens it once used.
        static CollisionTriggerTool Tool(LevelUi<DessertUiController> ui, DessertController v, string name, Transform targets, string hover, RectTransform bar)
        {
            var t = ui.AddTool<CollisionTriggerTool>(name, targets);
            t.onHover.AddPersistentListener(v, hover);
            if (bar != null) t.onHover.AddPersistentListener(ui.Ctrl, "ShowSecondBar", bar);
            return t;
        }
    }
}
