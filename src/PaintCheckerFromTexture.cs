using UnityEngine;

namespace QUAROBEX
{
    /// <summary>
    /// A region of the map in MapPopup: once checking, it tells the popup (once) when enough of
    /// the region is scrubbed on the painter.
    /// </summary>
    public class PaintCheckerFromTexture : MonoBehaviour
    {
        public RenderTexturePainter painter;
        public float completePercent = 0.7f;
        private bool m_isChecking;

        public void AddChecker()
        {
            if (painter == null) painter = GetComponentInParent<RenderTexturePainter>();
            m_isChecking = true;
        }

        void Update()
        {
            if (!m_isChecking || painter.Coverage(GetRegion()) < completePercent) return;
            m_isChecking = false;
            MapPopup popup = GetComponentInParent<MapPopup>();
            if (popup != null) popup.CheckComplete();
        }

        /// <summary>
        /// The region's Collider2D bounds, or the whole canvas when it has none.
        /// </summary>
        Rect GetRegion()
        {
            Collider2D col = GetComponent<Collider2D>();
            if (col == null) return painter.GetArea();
            Bounds b = col.bounds;
            return new Rect(b.min.x, b.min.y, b.size.x, b.size.y);
        }
    }
}
