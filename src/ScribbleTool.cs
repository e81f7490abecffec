using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace QUAROBEX
{
    /// <summary>
    /// A drag tool that paints its painterCanvas under its trigger point and reports check
    /// complete on every drag while the canvas counts as complete.
    /// </summary>
    public class ScribbleTool : BaseTool
    {
        [Serializable]
        public class ScribbleToolEvent : UnityEvent<ScribbleTool> { }

        public RenderTexturePainter painterCanvas;
        /// <summary>
        /// Used when the canvas has no PaintCompleteChecker of its own.
        /// </summary>
        public float completePercent = 0.7f;
        public ScribbleToolEvent onBeginDrag = new ScribbleToolEvent();
        public ScribbleToolEvent onEndDrag = new ScribbleToolEvent();
        public ScribbleToolEvent onCheckComplete = new ScribbleToolEvent();

        protected override void OnToolBeginDrag(PointerEventData eventData)
        {
            painterCanvas.EndDraw();
            onBeginDrag.Invoke(this);
        }

        protected override void OnToolDrag(PointerEventData eventData)
        {
            painterCanvas.Drawing(triggerScreenPoint);
            if (IsComplete(painterCanvas, completePercent)) onCheckComplete.Invoke(this);
        }

        protected override void OnToolEndDrag(PointerEventData eventData)
        {
            painterCanvas.EndDraw();
            onEndDrag.Invoke(this);
        }

        public static bool IsComplete(RenderTexturePainter painter, float percent)
        {
            PaintCompleteChecker checker = painter.GetComponent<PaintCompleteChecker>();
            return checker != null ? checker.Check() : painter.Coverage() >= percent;
        }
    }
}
