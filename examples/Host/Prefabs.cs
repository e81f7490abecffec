using QUAROBEX;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    // The prefabs every scene may load from Resources: popups, the ad blocker and particles.
    public static class Prefabs
    {
        public static void Register()
        {
            Build.Prefab("ConfirmPopUp", () =>
            {
                // The 1280x720 root and mask are the same size, so the mask covers the whole popup
                // root.
                var root = Build.Ui("ConfirmPopUp", null, 0, 0, 1280, 720);
                var c = root.gameObject.AddComponent<ConfirmPopUpController>();
                c.mask = Build.Image("Mask", root, 0, 0, 1280, 720);
                c.container = Build.Ui("Container", root, 0, 0, 600, 400);
                c.txtInfo = Build.Text("Info", c.container, 0, 60);
                // Yes and No sit symmetrically at x ±120, 180 below the info text at y 60.
                Build.Button("YesBtn", c.container, -120, -120, c, "OnClickYES");
                Build.Button("NoBtn", c.container, 120, -120, c, "OnClickNO");
                return root.gameObject;
            });
            Build.Prefab("IapPopUp", () =>
            {
                var p = Popup<IapPopUp>("IapPopUp");
                p.btnFullVersion = Build.Button("FullVersionBtn", p.transform, 0, -100);
                return p.gameObject;
            });
            Build.Prefab("ProgressPopup", () =>
            {
                var p = Popup<ProgressPopup>("ProgressPopup");
                p.txtProgress = Build.Text("Progress", p.transform);
                return p.gameObject;
            });
            Build.Prefab("RateUsWhy", () =>
            {
                var p = Popup<RateUsWhy>("RateUsWhy");
                p.btnRate = Build.Button("RateBtn", p.transform, 0, -100);
                return p.gameObject;
            });
            Build.Prefab("AdBlocker", () =>
            {
                var root = Build.Ui("AdBlocker", null, 0, 0, 1280, 720);
                root.gameObject.AddComponent<AdBlocker>();
                // The blocking Image is as large as its 1280x720 root, so it covers the whole
                // area.
                Build.Image("Block", root, 0, 0, 1280, 720);
                return root.gameObject;
            });
            // Each loop pass has its own name variable, so every lambda builds the prefab it was
            // registered for.
            foreach (var name in new[] { "PopupParticle", "SelectParticle", "LevelFinishParticle" })
                Build.Prefab(name, () => Build.Particle(name, null).gameObject);
            // Instantiated without a Play call (by LevelUIController, and by the treatment's medicine):
            // they play on awake.
            foreach (var name in new[] { "StepParticle", "particles_tools_settlement" })
                Build.Prefab(name, () =>
                {
                    var p = Build.Particle(name, null);
                    p.playOnAwake = true;
                    return p.gameObject;
                });
        }

        // A popup root (with a backdrop Image) and its "CloseBtn"; add the popup's own parts to it.
        public static T Popup<T>(string name) where T : BasePopUp
        {
            // The root is 800x500. It gets its backdrop Image first, then the popup component T.
            var root = Build.Ui(name, null, 0, 0, 800, 500);
            root.gameObject.AddComponent<Image>();
            var p = root.gameObject.AddComponent<T>();
            // At (360, 210) the close button is 40 units inside the top-right corner of the
            // 800x500 root, whose half-size is 400x250.
            p.btnClose = Build.Button("CloseBtn", root, 360, 210);
            return p;
        }
    }
}
