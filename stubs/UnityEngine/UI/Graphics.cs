// Stand-in for Unity's UI graphics (engine stand-in): Graphic, MaskableGraphic, Image, RawImage, Text, VertexHelper; nothing is drawn, meshes are rebuilt when dirty.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4, MaxUpdateValue = 5 }

    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }
    public interface ILayoutIgnorer { bool ignoreLayout { get; } }
    public interface ILayoutController { void SetLayoutHorizontal(); void SetLayoutVertical(); }
    public interface ILayoutGroup : ILayoutController { }
    public interface ILayoutSelfController : ILayoutController { }

    public class VertexHelper : IDisposable
    {
        readonly List<Vector3> m_Positions = new List<Vector3>();
        readonly List<Color32> m_Colors = new List<Color32>();
        readonly List<Vector2> m_Uv0 = new List<Vector2>();
        readonly List<int> m_Indices = new List<int>();

        public VertexHelper() { }
        public int currentVertCount => m_Positions.Count;
        public int currentIndexCount => m_Indices.Count;
        internal IReadOnlyList<Vector3> positions => m_Positions;
        internal IReadOnlyList<Color32> colors => m_Colors;
        internal IReadOnlyList<Vector2> uvs => m_Uv0;
        internal IReadOnlyList<int> indices => m_Indices;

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
        [NonSerialized] bool m_VertsDirty = true, m_MaterialDirty = true, m_LayoutDirty = true;
        [NonSerialized] VertexHelper m_Mesh = new VertexHelper();

        protected Graphic() { }

        public static Material defaultGraphicMaterial => s_DefaultUI ?? (s_DefaultUI = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" });
        public static Texture2D whiteTexture
        {
            get
            {
                if (s_WhiteTexture == null)
                {
                    s_WhiteTexture = new Texture2D(4, 4) { name = "UnityWhite" };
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
            set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); }
        }
        public virtual Material materialForRendering => material;
        public virtual Texture mainTexture => whiteTexture;
        public RectTransform rectTransform => (RectTransform)transform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public int depth { get; internal set; } = -1;
        // The vertices made by the last rebuild.
        internal VertexHelper mesh => m_Mesh;

        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetLayoutDirty() => m_LayoutDirty = true;
        public virtual void SetVerticesDirty() => m_VertsDirty = true;
        public virtual void SetMaterialDirty() => m_MaterialDirty = true;

        public virtual void Rebuild(CanvasUpdate update)
        {
            if (update != CanvasUpdate.PreRender) return;
            if (m_VertsDirty) { UpdateGeometry(); m_VertsDirty = false; }
            if (m_MaterialDirty) { UpdateMaterial(); m_MaterialDirty = false; }
        }
        protected virtual void UpdateGeometry() { m_Mesh.Clear(); if (rectTransform.rect.width >= 0 && rectTransform.rect.height >= 0) OnPopulateMesh(m_Mesh); }
        protected virtual void UpdateMaterial() { }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = GetPixelAdjustedRect();
            vh.Clear();
            vh.AddQuad(r.x, r.y, r.x + r.width, r.y + r.height, color, new Rect(0, 0, 1, 1));
        }

        // Without a pixel-perfect canvas Unity returns the rect unchanged; with one, corners snap to whole pixels.
        public Rect GetPixelAdjustedRect()
        {
            Rect r = rectTransform.rect;
            Canvas c = canvas;
            if (c == null || !c.pixelPerfect || c.renderMode == RenderMode.WorldSpace) return r;
            float x0 = Mathf.Round(r.x), y0 = Mathf.Round(r.y);
            return new Rect(x0, y0, Mathf.Round(r.x + r.width) - x0, Mathf.Round(r.y + r.height) - y0);
        }

        // A copy made by Instantiate gets its own vertex buffer.
        protected override void Awake() { base.Awake(); m_Mesh = new VertexHelper(); }
        protected override void OnEnable() { base.OnEnable(); SetAllDirty(); }
        protected override void OnDisable() { m_Mesh.Clear(); base.OnDisable(); }

        // Stand-in for the canvas update before rendering.
        void LateUpdate() { if (m_VertsDirty || m_MaterialDirty) Rebuild(CanvasUpdate.PreRender); }

    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] bool m_Maskable = true;
        public bool maskable { get => m_Maskable; set { if (m_Maskable == value) return; m_Maskable = value; SetMaterialDirty(); } }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type = Type.Simple;
        [SerializeField] FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] float m_FillAmount = 1f;

        protected Image() { }

        public Sprite sprite { get => m_Sprite; set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); } }
        public Type type { get => m_Type; set { if (m_Type == value) return; m_Type = value; SetVerticesDirty(); } }
        public FillMethod fillMethod { get => m_FillMethod; set { if (m_FillMethod == value) return; m_FillMethod = value; SetVerticesDirty(); } }
        public float fillAmount { get => m_FillAmount; set { float v = Mathf.Clamp01(value); if (m_FillAmount == v) return; m_FillAmount = v; SetVerticesDirty(); } }
        public override Texture mainTexture => m_Sprite != null && m_Sprite.texture != null ? m_Sprite.texture : whiteTexture;

        // A filled image along one axis covers fillAmount of its rect; other modes keep the plain quad.
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            if (m_Type == Type.Filled && m_FillAmount <= 0f) return;
            Rect r = GetPixelAdjustedRect();
            float x1 = r.x + r.width, y1 = r.y + r.height, u = 1f, v = 1f;
            if (m_Type == Type.Filled && m_FillMethod == FillMethod.Horizontal) { x1 = r.x + r.width * m_FillAmount; u = m_FillAmount; }
            if (m_Type == Type.Filled && m_FillMethod == FillMethod.Vertical) { y1 = r.y + r.height * m_FillAmount; v = m_FillAmount; }
            vh.AddQuad(r.x, r.y, x1, y1, color, new Rect(0, 0, u, v));
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        protected RawImage() { }

        public Texture texture { get => m_Texture; set { if (m_Texture == value) return; m_Texture = value; SetVerticesDirty(); SetMaterialDirty(); } }
        public Rect uvRect { get => m_UVRect; set { if (m_UVRect == value) return; m_UVRect = value; SetVerticesDirty(); } }
        public override Texture mainTexture => m_Texture != null ? m_Texture : whiteTexture;

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            if (mainTexture == null) return;
            Rect r = GetPixelAdjustedRect();
            vh.AddQuad(r.x, r.y, r.x + r.width, r.y + r.height, color, m_UVRect);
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
        [SerializeField] bool m_BestFit;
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
                else if (m_Text != value) { m_Text = value; SetVerticesDirty(); SetLayoutDirty(); }
            }
        }
        public int fontSize { get => m_FontSize; set { if (m_FontSize == value) return; m_FontSize = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public FontStyle fontStyle { get => m_FontStyle; set { if (m_FontStyle == value) return; m_FontStyle = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public TextAnchor alignment { get => m_Alignment; set { if (m_Alignment == value) return; m_Alignment = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public float lineSpacing { get => m_LineSpacing; set { if (m_LineSpacing == value) return; m_LineSpacing = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public bool supportRichText { get => m_RichText; set { if (m_RichText == value) return; m_RichText = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public bool resizeTextForBestFit { get => m_BestFit; set { if (m_BestFit == value) return; m_BestFit = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public HorizontalWrapMode horizontalOverflow { get => m_HorizontalOverflow; set { if (m_HorizontalOverflow == value) return; m_HorizontalOverflow = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public VerticalWrapMode verticalOverflow { get => m_VerticalOverflow; set { if (m_VerticalOverflow == value) return; m_VerticalOverflow = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public float pixelsPerUnit { get { Canvas c = canvas; return c != null ? c.scaleFactor : 1f; } }
        public TextGenerator cachedTextGenerator => m_Generator ?? (m_Generator = new TextGenerator());
        public TextGenerator cachedTextGeneratorForLayout => m_LayoutGenerator ?? (m_LayoutGenerator = new TextGenerator());

        public TextGenerationSettings GetGenerationSettings(Vector2 extents) => new TextGenerationSettings
        {
            generationExtents = extents,
            fontSize = m_FontSize,
            fontStyle = m_FontStyle,
            textAnchor = m_Alignment,
            lineSpacing = m_LineSpacing,
            richText = m_RichText,
            color = color,
            pivot = rectTransform.pivot,
            scaleFactor = pixelsPerUnit,
            resizeTextForBestFit = m_BestFit,
            horizontalOverflow = m_HorizontalOverflow,
            verticalOverflow = m_VerticalOverflow,
            updateBounds = false,
            generateOutOfBounds = true,
        };

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0f;
        public virtual float preferredWidth => cachedTextGeneratorForLayout.GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero));
        public virtual float flexibleWidth => -1f;
        public virtual float minHeight => 0f;
        public virtual float preferredHeight => cachedTextGeneratorForLayout.GetPreferredHeight(m_Text, GetGenerationSettings(new Vector2(rectTransform.rect.size.x, 0f)));
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;

        // One quad per visible character, lines placed by the alignment inside the rect.
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect r = GetPixelAdjustedRect();
            TextGenerationSettings s = GetGenerationSettings(r.size);
            TextGenerator gen = cachedTextGenerator;
            gen.Populate(m_Text, s);
            var lines = new List<string>();
            foreach (string l in TextGenerator.Visible(m_Text, m_RichText).Split('\n')) lines.Add(l);
            float lineH = TextGenerator.LineHeight(s);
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
                    if (!char.IsWhiteSpace(c)) vh.AddQuad(x, y, x + cw, y + m_FontSize, color, new Rect(0, 0, 1, 1));
                    x += cw;
                }
            }
        }
    }
}
