/*
 * Paints every canvas in painterCanvas along the drag and raises onCheckComplete once per canvas
 * as each reaches completePercent coverage. Drag begin and end call EndDraw on each painter, so a
 * new stroke does not join the previous stroke's last point. m_completed remembers which canvases
 * already fired and persists across drags.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace QUAROBEX
{
    /// <summary>
    /// A drag tool that paints several canvases at once and reports check complete once for each
    /// canvas that gets complete.
    /// </summary>
    public class MultiScribbleTool : BaseTool
    {
        [Serializable]
        public class MultiScribbleToolEvent : UnityEvent<MultiScribbleTool> { }

        public RenderTexturePainter[] painterCanvas;
        public float completePercent = 0.7f;
        public MultiScribbleToolEvent onCheckComplete = new MultiScribbleToolEvent();

        private bool[] m_completed;

        protected override void OnToolBeginDrag(PointerEventData eventData)
        {
            foreach (RenderTexturePainter painter in painterCanvas)
            {
                painter.EndDraw();
            }
        }

        protected override void OnToolDrag(PointerEventData eventData)
        {
            // A new array starts all false, so after the length changes every canvas can fire
            // again.
            if (m_completed == null || m_completed.Length != painterCanvas.Length)
            {
                m_completed = new bool[painterCanvas.Length];
            }
            Vector3 screenPos = triggerScreenPoint;
            for (int i = 0; i < painterCanvas.Length; i++)
            {
                painterCanvas[i].Drawing(screenPos);
                // Three canvases crossing the threshold in one drag step fire three times;
                // listeners get the tool, not the canvas.
                if (!m_completed[i] && ScribbleTool.IsComplete(painterCanvas[i], completePercent))
                {
                    m_completed[i] = true;
                    onCheckComplete.Invoke(this);
                }
            }
        }

        protected override void OnToolEndDrag(PointerEventData eventData)
        {
            foreach (RenderTexturePainter painter in painterCanvas)
            {
                painter.EndDraw();
            }
        }
    }
}
