// Stand-in for Unity's UI graphics (engine stand-in): Graphic, MaskableGraphic, Image, RawImage, Text, VertexHelper; nothing is drawn, meshes are rebuilt when dirty.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
    }
    public interface ILayoutIgnorer { bool ignoreLayout { get; } }

    public class VertexHelper : IDisposable
    {
        readonly List<Vector3> m_Positions = new List<Vector3>();
        readonly List<Color32> m_Colors = new List<Color32>();
        readonly List<Vector2> m_Uv0 = new List<Vector2>();
        readonly List<int> m_Indices = new List<int>();

        public VertexHelper() { }
        public int currentVertCount => m_Positions.Count;

        public void Clear() { m_Positions.Clear(); m_Colors.Clear(); m_Uv0.Clear(); m_Indices.Clear(); }
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) { m_Positions.Add(position); m_Colors.Add(color); m_Uv0.Add(uv0); }
        public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }
        public void Dispose() => Clear();

        internal void AddQuad(float x0, float y0, float x1, float y1, Color32 color, Rect uv)
        {
            int start = currentVertCount;
            AddVert(new Vector3(x0, y0), color, new Vector2(uv.xMin, uv.yMin));
            AddVert(new Vector3(x0, y1), color, new Vector2(uv.xMin, uv.yMax));
            AddVert(new Vector3(x1, y1), color, new Vector2(uv.xMax, uv.yMax));
            AddVert(new Vector3(x1, y0), color, new Vector2(uv.xMax, uv.yMin));
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }
    }

    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultUI;
        static Texture2D s_WhiteTexture;

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [NonSerialized] bool m_VertsDirty = true;
        [NonSerialized] VertexHelper m_Mesh = new VertexHelper();

        protected Graphic() { }

        public static Material defaultGraphicMaterial => s_DefaultUI ?? (s_DefaultUI = new Material(Shader.Find("UI/Default")) { name = "ui material" });
        public static Texture2D whiteTexture
        {
            get
            {
                if (s_WhiteTexture == null)
                {
                    s_WhiteTexture = new Texture2D(4, 4) { name = "white" };
                    var px = new Color[16];
                    for (int i = 0; i < px.Length; i++) px[i] = Color.white;
                    s_WhiteTexture.SetPixels(px);
                    s_WhiteTexture.Apply();
                }
                return s_WhiteTexture;
            }
        }

        public virtual Color color { get => m_Color; set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public virtual Material defaultMaterial => defaultGraphicMaterial;
        public virtual Material material
        {
            get => m_Material != null ? m_Material : defaultMaterial;
            set => m_Material = value;
        }
        public virtual Texture mainTexture => whiteTexture;
        public RectTransform rectTransform => (RectTransform)transform;
        public Canvas canvas => GetComponentInParent<Canvas>();

        public virtual void SetVerticesDirty() => m_VertsDirty = true;

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = GetPixelAdjustedRect();
            vh.Clear();
            vh.AddQuad(r.x, r.y, r.x + r.width, r.y + r.height, color, new Rect(0, 0, 1, 1));
        }

        // No canvas is pixel-perfect here, so the rect is not snapped to whole pixels.
        public Rect GetPixelAdjustedRect() => rectTransform.rect;

        // A copy made by Instantiate gets its own vertex buffer.
        protected override void Awake() { base.Awake(); m_Mesh = new VertexHelper(); }
        protected override void OnEnable() { base.OnEnable(); SetVerticesDirty(); }
        protected override void OnDisable() { m_Mesh.Clear(); base.OnDisable(); }

        // Stand-in for the canvas update before rendering: the mesh is made again when it is out of date.
        void LateUpdate()
        {
            if (!m_VertsDirty) return;
            m_Mesh.Clear();
            if (rectTransform.rect.width >= 0 && rectTransform.rect.height >= 0) OnPopulateMesh(m_Mesh);
            m_VertsDirty = false;
        }

    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        protected Image() { }

        public Sprite sprite { get => m_Sprite; set { if (m_Sprite == value) return; m_Sprite = value; SetVerticesDirty(); } }
        /// <summary>
        /// The clamped value only marks the mesh dirty. The inherited mesh is always one full quad,
        /// unlike Unity, where a filled image draws just that fraction. The sprite's own rectangle
        /// within its texture is not used for the UVs either.
        /// </summary>
        public float fillAmount { get => m_FillAmount; set { float v = Mathf.Clamp01(value); if (m_FillAmount == v) return; m_FillAmount = v; SetVerticesDirty(); } }
        public override Texture mainTexture => m_Sprite != null && m_Sprite.texture != null ? m_Sprite.texture : whiteTexture;
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;

        protected RawImage() { }

        public Texture texture { get => m_Texture; set { if (m_Texture == value) return; m_Texture = value; SetVerticesDirty(); } }
        public override Texture mainTexture => m_Texture != null ? m_Texture : whiteTexture;

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            if (mainTexture == null) return;
            Rect r = GetPixelAdjustedRect();
            // The quad always spans UVs 0 to 1. Unity's RawImage maps its uvRect here, and this
            // stub has no uvRect.
            vh.AddQuad(r.x, r.y, r.x + r.width, r.y + r.height, color, new Rect(0, 0, 1, 1));
        }
    }

    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        [SerializeField] FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] float m_LineSpacing = 1f;
        [SerializeField] bool m_RichText = true;
        [SerializeField] HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        [SerializeField] VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;
        [NonSerialized] TextGenerator m_Generator, m_LayoutGenerator;

        protected Text() { }

        public virtual string text
        {
            get => m_Text;
            set
            {
                if (string.IsNullOrEmpty(value)) { if (string.IsNullOrEmpty(m_Text)) return; m_Text = ""; SetVerticesDirty(); }
                else if (m_Text != value) { m_Text = value; SetVerticesDirty(); }
            }
        }
        public int fontSize { get => m_FontSize; set { if (m_FontSize == value) return; m_FontSize = value; SetVerticesDirty(); } }
        public FontStyle fontStyle { get => m_FontStyle; set { if (m_FontStyle == value) return; m_FontStyle = value; SetVerticesDirty(); } }
        public float pixelsPerUnit { get { Canvas c = canvas; return c != null ? c.scaleFactor : 1f; } }
        public TextGenerator cachedTextGenerator => m_Generator ?? (m_Generator = new TextGenerator());
        public TextGenerator cachedTextGeneratorForLayout => m_LayoutGenerator ?? (m_LayoutGenerator = new TextGenerator());

        /// <summary>
        /// The settings leave out the font, font style, alignment, colour and scale factor that
        /// Unity's Text fills in. Generation here sees none of them.
        /// </summary>
        public TextGenerationSettings GetGenerationSettings(Vector2 extents) => new TextGenerationSettings
        {
            generationExtents = extents,
            fontSize = m_FontSize,
            lineSpacing = m_LineSpacing,
            richText = m_RichText,
            horizontalOverflow = m_HorizontalOverflow,
            verticalOverflow = m_VerticalOverflow,
        };

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0f;
        /// <summary>
        /// Unity divides the preferred sizes by pixelsPerUnit. These return the generator's value
        /// undivided, so they differ from Unity whenever the canvas scale factor is not 1.
        /// </summary>
        public virtual float preferredWidth => cachedTextGeneratorForLayout.GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero));
        public virtual float minHeight => 0f;
        public virtual float preferredHeight => cachedTextGeneratorForLayout.GetPreferredHeight(m_Text, GetGenerationSettings(new Vector2(rectTransform.rect.size.x, 0f)));

        // One quad per visible character, lines placed by the alignment inside the rect.
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect r = GetPixelAdjustedRect();
            TextGenerationSettings s = GetGenerationSettings(r.size);
            TextGenerator gen = cachedTextGenerator;
            gen.Populate(m_Text, s);
            var lines = new List<string>();
            // Lines break only at newline characters and are never wrapped or truncated to the
            // rect, unlike Unity, which follows the wrap and overflow modes. The generator filled
            // just above does not shape this mesh.
            foreach (string l in TextGenerator.Visible(m_Text, m_RichText).Split('\n')) lines.Add(l);
            float lineH = TextGenerator.LineHeight(s);
            // This assumes TextAnchor runs from UpperLeft at 0 to LowerRight at 8, three per row.
            // For example, MiddleCenter is 4, which gives column 1 and row 1: each line is centred
            // on the rect, and the block is centred vertically.
            int col = (int)m_Alignment % 3, row = (int)m_Alignment / 3;
            float total = lines.Count * lineH;
            float top = row == 0 ? r.yMax : row == 1 ? r.center.y + total / 2 : r.yMin + total;
            for (int i = 0; i < lines.Count; i++)
            {
                float w = TextGenerator.LineWidth(lines[i], m_FontSize);
                float x = col == 0 ? r.xMin : col == 1 ? r.center.x - w / 2 : r.xMax - w;
                float y = top - (i + 1) * lineH;
                foreach (char c in lines[i])
                {
                    float cw = TextGenerator.CharWidth(c, m_FontSize);
                    // Each glyph quad is fontSize tall and samples the whole texture, with no font
                    // atlas. The font style is never applied.
                    if (!char.IsWhiteSpace(c)) vh.AddQuad(x, y, x + cw, y + m_FontSize, color, new Rect(0, 0, 1, 1));
                    x += cw;
                }
            }
        }
    }
}
