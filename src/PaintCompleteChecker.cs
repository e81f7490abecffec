using UnityEngine;

namespace QUAROBEX
{
    /// <summary>
    /// Sits on a painter's object and tells when enough of its canvas is painted. Once complete it
    /// stays complete until Reset.
    /// </summary>
    public class PaintCompleteChecker : MonoBehaviour
    {
        public RenderTexturePainter painter;
        public float completePercent = 0.7f;
        private bool m_isComplete;

        public bool Check()
        {
            if (painter == null) painter = GetComponent<RenderTexturePainter>();
            if (!m_isComplete && painter.Coverage() >= completePercent) m_isComplete = true;
            return m_isComplete;
        }

        /// <summary>
        /// Starts over: the canvas must be painted again to count as complete.
        /// </summary>
        public void Reset()
        {
            m_isComplete = false;
        }
    }
}
