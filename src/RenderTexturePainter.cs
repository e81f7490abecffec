using System.Collections.Generic;
using UnityEngine;

namespace QUAROBEX
{
    /// <summary>
    /// A paint canvas over the object's area: a grid of cells that strokes paint (or erase), with
    /// coverage queries for the completion checkers.
    /// </summary>
    public class RenderTexturePainter : MonoBehaviour
    {
        private static List<RenderTexturePainter> m_painters = new List<RenderTexturePainter>();

        public int gridSize = 32;
        /// <summary>
        /// Brush radius as a fraction of the area's smaller side.
        /// </summary>
        public float brushSize = 0.2f;
        public bool isErase;
        public Color penColor = Color.white;
        public Material canvasMat;

        private Texture2D m_sourceTexture;
        private string m_sortingLayerName = "Default";
        private RenderTexture m_renderTexture;
        private Color[] m_cells;
        private bool m_hasLastPoint;
        private Vector2 m_lastPoint;

        public Texture2D sourceTexture
        {
            get { return m_sourceTexture; }
            set
            {
                m_sourceTexture = value;
                SpriteRenderer sr = GetComponent<SpriteRenderer>();
                if (sr != null && value != null)
                {
                    sr.sprite = Sprite.Create(value, new Rect(0, 0, value.width, value.height), new Vector2(0.5f, 0.5f), 100f);
                }
            }
        }

        public string sortingLayerName
        {
            get { return m_sortingLayerName; }
            set
            {
                m_sortingLayerName = value;
                SpriteRenderer sr = GetComponent<SpriteRenderer>();
                if (sr != null) sr.sortingLayerName = value;
            }
        }

        public RenderTexture renderTexture
        {
            get
            {
                if (m_renderTexture == null) m_renderTexture = new RenderTexture(gridSize, gridSize, 0);
                return m_renderTexture;
            }
        }

        Color[] cells
        {
            get
            {
                if (m_cells == null || m_cells.Length != gridSize * gridSize) m_cells = new Color[gridSize * gridSize];
                return m_cells;
            }
        }

        void Awake()
        {
            if (canvasMat == null) canvasMat = new Material(Shader.Find("Sprites/Default"));
            m_painters.RemoveAll(p => p == null);
            m_painters.Add(this);
        }

        void OnDestroy()
        {
            m_painters.Remove(this);
        }

        /// <summary>
        /// The painted area in world space, centred on the object.
        /// </summary>
        public Rect GetArea()
        {
            BoxCollider2D box = GetComponent<BoxCollider2D>();
            if (box != null)
            {
                Bounds b = box.bounds;
                return new Rect(b.min.x, b.min.y, b.size.x, b.size.y);
            }
            Vector2 size = Vector2.one;
            RectTransform rt = transform as RectTransform;
            SpriteRenderer sr = GetComponent<SpriteRenderer>();
            if (rt != null) size = rt.sizeDelta;
            else if (sr != null && sr.sprite != null) size = sr.sprite.bounds.size;
            Vector3 scale = transform.lossyScale;
            size = new Vector2(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y));
            Vector3 p = transform.position;
            return new Rect(p.x - size.x / 2, p.y - size.y / 2, size.x, size.y);
        }

        /// <summary>
        /// Paints (or erases) a stroke from the previous point of this stroke to screenPos.
        /// </summary>
        public void Drawing(Vector3 screenPos)
        {
            Vector2 point = Camera.main.ScreenToWorldPoint(screenPos);
            Rect area = GetArea();
            Color color = isErase ? Color.clear : penColor;
            float radius = BrushRadius(area);
            if (m_hasLastPoint && radius > 0)
            {
                // Discs every half radius along the segment, so a fast stroke leaves no gaps.
                int steps = Mathf.Min(4 * gridSize, Mathf.CeilToInt(Vector2.Distance(m_lastPoint, point) / (radius * 0.5f)));
                for (int i = 1; i < steps; i++)
                {
                    PaintDisc(Vector2.Lerp(m_lastPoint, point, (float)i / steps), area, radius, color);
                }
            }
            PaintDisc(point, area, radius, color);
            m_lastPoint = point;
            m_hasLastPoint = true;
        }

        public void EndDraw()
        {
            m_hasLastPoint = false;
        }

        /// <summary>
        /// Paints once at screenPos. When mat is another painter's canvasMat, that painter's
        /// painted cells are stamped here, centred at screenPos; otherwise one brush disc.
        /// </summary>
        public void ClickDraw(Vector3 screenPos, Camera cam, RenderTexture target, float alpha, Material mat, object extra = null)
        {
            if (alpha <= 0) return;
            Vector2 point = (cam != null ? cam : Camera.main).ScreenToWorldPoint(screenPos);
            Rect area = GetArea();
            RenderTexturePainter source = null;
            foreach (RenderTexturePainter painter in m_painters)
            {
                if (painter != null && painter != this && mat != null && painter.canvasMat == mat) source = painter;
            }
            if (source == null)
            {
                Color color = isErase ? Color.clear : penColor;
                color.a *= alpha;
                PaintDisc(point, area, BrushRadius(area), color);
                return;
            }
            Rect sourceArea = source.GetArea();
            Vector2 shift = point - sourceArea.center;
            for (int i = 0; i < cells.Length; i++)
            {
                Color c = source.ColorAt(CellCenter(area, i) - shift);
                if (c.a <= 0) continue;
                c.a *= alpha;
                cells[i] = isErase ? Color.clear : c;
            }
        }

        public void ClearCanvas()
        {
            for (int i = 0; i < cells.Length; i++) cells[i] = Color.clear;
            m_hasLastPoint = false;
        }

        /// <summary>
        /// Shows the whole source texture: every cell painted.
        /// </summary>
        public void ShowScribbleComplete()
        {
            for (int i = 0; i < cells.Length; i++) cells[i] = Color.white;
            m_hasLastPoint = false;
        }

        /// <summary>
        /// Painted fraction (0..1) of the whole canvas.
        /// </summary>
        public float Coverage()
        {
            return Coverage(GetArea());
        }

        /// <summary>
        /// Painted fraction of the cells whose centres lie in worldArea; 0 when none do.
        /// </summary>
        public float Coverage(Rect worldArea)
        {
            Rect area = GetArea();
            int total = 0, painted = 0;
            for (int i = 0; i < cells.Length; i++)
            {
                if (!worldArea.Contains(CellCenter(area, i))) continue;
                total++;
                if (cells[i].a > 0) painted++;
            }
            return total == 0 ? 0 : (float)painted / total;
        }

        /// <summary>
        /// The colour of the cell at a world point (clear outside the canvas).
        /// </summary>
        private Color ColorAt(Vector2 worldPoint)
        {
            Rect area = GetArea();
            if (!area.Contains(worldPoint)) return Color.clear;
            int x = Mathf.Min(gridSize - 1, (int)((worldPoint.x - area.x) / area.width * gridSize));
            int y = Mathf.Min(gridSize - 1, (int)((worldPoint.y - area.y) / area.height * gridSize));
            return cells[y * gridSize + x];
        }

        float BrushRadius(Rect area)
        {
            return brushSize * Mathf.Min(area.width, area.height);
        }

        Vector2 CellCenter(Rect area, int index)
        {
            return new Vector2(area.x + (index % gridSize + 0.5f) * area.width / gridSize,
                area.y + (index / gridSize + 0.5f) * area.height / gridSize);
        }

        void PaintDisc(Vector2 point, Rect area, float radius, Color color)
        {
            for (int i = 0; i < cells.Length; i++)
            {
                if ((CellCenter(area, i) - point).sqrMagnitude <= radius * radius) cells[i] = color;
            }
        }
    }
}
