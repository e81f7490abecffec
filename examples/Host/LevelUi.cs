// The level UI every LevelUIController level has, built under "/Canvas/LevelUI".
// Usage (inside a Build.Scene body):
//   var canvas = Build.Canvas();
//   var ui = new LevelUi<TidyRoomUiController>(canvas);       // Canvas/LevelUI with the bars, buttons and TalkUI
//   ui.Ctrl.talkUI = ui.Talk; ui.Ctrl.isFinishedShowOtherContent = true;   // the level's own fields
//   var targets = Build.Go("Targets", sceneRoot.transform);
//   Build.Sprite("Pillow", targets.transform, 2, 1, 1.5f, 1);              // a target: SpriteRenderer + BoxCollider2D
//   var pillow = ui.AddTool<CollisionTriggerTool>("Pillow", targets.transform);   // Canvas/LevelUI/FirstBar/Tools/Pillow
//   pillow.onHover.AddPersistentListener(ui.Ctrl, "OnPillowToolHover");
//   ctrl.curtainBar = ui.AddIconsBar("CurtainIcons", 4, ui.Ctrl, "ChangeCurtain");   // icons call ChangeCurtain(1..4), the last locked
// A premium tool: tool.iapShopType = IapPopUp.IapShopType.Full_Level; Build.Image("Lock", tool.transform).
// Paths: Canvas/LevelUI/{FirstBar/Tools/<tool>, SecondBar/ScrollBar/Viewport/Content, SecondBar/FinishBtn,
//        MapBtn, StoreBtn, MoreGameBtn, ProgressBtn}, Canvas/TalkUI/NextBtn; an icon: Canvas/LevelUI/SecondBar/.../Content/<bar>/Icon<n>.
using QUAROBEX;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public class LevelUi<T> where T : LevelUIController
    {
        public readonly T Ctrl;
        public readonly RectTransform Root, FirstBar, Tools, SecondBar, Content;
        public readonly TalkUIController Talk;

        public LevelUi(Transform canvas)
        {
            Root = Build.Ui("LevelUI", canvas, 0, 0, 1280, 720);
            Ctrl = Root.gameObject.AddComponent<T>();
            Ctrl.firstBar = FirstBar = Build.Ui("FirstBar", Root, -555, 0, 150, 700);
            Ctrl.toolsBar = Tools = Build.Ui("Tools", FirstBar, 0, 0, 150, 700);
            Ctrl.secondBar = SecondBar = Build.Ui("SecondBar", Root, -555, 0, 150, 700);
            var scroll = Build.Ui("ScrollBar", SecondBar, 0, 0, 150, 600);
            Content = Build.Ui("Content", Build.Ui("Viewport", scroll, 0, 0, 150, 600), 0, 0, 150, 600);
            Build.Button("FinishBtn", SecondBar, 0, -320, Ctrl, "HideSecondeBar");
            Ctrl.btnMap = Build.Image("MapBtn", Root, 560, 300).rectTransform;
            Ctrl.btnStore = Build.Image("StoreBtn", Root, 440, 300).rectTransform;
            Ctrl.btnMoreGame = Build.Image("MoreGameBtn", Root, 320, 300).rectTransform;
            var progress = Build.Button("ProgressBtn", Root, 560, 180);
            Ctrl.btnProgress = (RectTransform)progress.transform;
            progress.onClick.AddPersistentListener(Ctrl, "ShowProgressPopup", Ctrl.btnProgress);
            Talk = Build.Talk(canvas);
        }

        // A tool under FirstBar/Tools: Image, child "Image", UGUIDrag and the tool; a trigger tool's targets are the colliders under targets.
        public U AddTool<U>(string name, Transform targets = null) where U : BaseTool
        {
            var rt = Build.Ui(name, Tools, 0, 250 - 110 * Tools.childCount);
            rt.gameObject.AddComponent<Image>();
            Build.Image("Image", rt);
            var drag = rt.gameObject.AddComponent<UGUIDrag>();
            drag.dragTarget = rt;
            var tool = rt.gameObject.AddComponent<U>();
            tool.drager = drag;
            if (tool is CollisionTriggerTool ct) ct.collidersContainer = targets;
            return tool;
        }

        // An icons bar (inactive until ShowSecondBar) of count ToolIconButtons calling method(1..count) on target;
        // the first icon has a Toggle, the last is locked (premium) unless lockLast is false.
        public RectTransform AddIconsBar(string name, int count, Object target, string method, bool lockLast = true)
        {
            var bar = Build.Ui(name, Root, 2000, 2000, 150, 110 * count);
            for (int i = 0; i < count; i++)
            {
                var icon = Build.Image("Icon" + (i + 1), bar, 0, 55 * (count - 1) - 110 * i);
                if (i == 0) icon.gameObject.AddComponent<Toggle>();
                var b = icon.gameObject.AddComponent<ToolIconButton>();
                b.index = i + 1;
                b.onClickIcon.AddPersistentListener(target, method);
                if (lockLast && i == count - 1)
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
