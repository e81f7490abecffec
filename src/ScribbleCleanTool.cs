using UnityEngine.EventSystems;

namespace QUAROBEX
{
    /// <summary>
    /// A scrub tool: dragging it marks its painterCanvas as cleaned under its trigger point. The
    /// PaintCheckerFromTexture regions on the canvas report when they are clean enough.
    /// </summary>
    public class ScribbleCleanTool : BaseTool
    {
        public RenderTexturePainter painterCanvas;

        protected override void OnToolBeginDrag(PointerEventData eventData)
        {
            painterCanvas.EndDraw();
        }

        protected override void OnToolDrag(PointerEventData eventData)
        {
            painterCanvas.Drawing(triggerScreenPoint);
        }

        protected override void OnToolEndDrag(PointerEventData eventData)
        {
            painterCanvas.EndDraw();
        }
    }
}
