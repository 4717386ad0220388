/*
 * A RawImage that draws its texture over a grid of x_Size by y_Size quads instead of a single
 * quad. It also passes its size and canvas position to its material through _X_LEN, _Y_LEN,
 * _X_START, _Y_START and _ROLL. SetSize scales a 512 base size, and Update recomputes the start
 * position every frame using RectangularVertexClipper's canvas-space rectangle.
 */
using UnityEngine;
using UnityEngine.UI;

public class TalkHeadRawImg : RawImage
{
    public static int BASE_WIDTH = 512;
    public static int BASE_HEIGHT = 512;
    private RectangularVertexClipper clipper = new RectangularVertexClipper();
    public int x_Size = 16;
    public int y_Size = 16;
    public void SetSize(float scale)
    {
        // E.g. scale 1.5 gives 768 × 768, written both to the rect and to the material.
        rectTransform.sizeDelta = new Vector2(BASE_WIDTH * scale, BASE_HEIGHT * scale);

        if (material != null)
        {
            material.SetFloat("_X_LEN", BASE_WIDTH * scale);
            material.SetFloat("_Y_LEN", BASE_HEIGHT * scale);
        }
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        Texture tex = mainTexture;
        vh.Clear();
        if (tex != null)
        {
            Rect r = GetPixelAdjustedRect();
            // Nothing is drawn when there is no texture, because the mesh was cleared first.
            GenerateMesh(vh, x_Size, y_Size, r);
        }
    }
    void GenerateMesh(VertexHelper vh, int x_size, int y_size, Rect rect)
    {
        vh.Clear();

        // Adds (x_size+1)(y_size+1) vertices row by row with UVs from 0 to 1; the default 16 × 16
        // grid gives 289 vertices and 512 triangles.
        for (int y = 0; y <= y_size; ++y)
        {
            for (int x = 0; x <= x_size; ++x)
            {
                float x_rate = ((float)x) / (float)x_size;
                float y_rate = ((float)y) / (float)y_size;
                Vector3 pos = new Vector3(rect.x + rect.width * x_rate, rect.y + rect.height * y_rate);
                Vector2 uvPos = new Vector2(x_rate, y_rate);

                vh.AddVert(pos, color, uvPos);
            }
        }

        int vertexCount = 0;

        for (int y = 0; y < y_size; ++y)
        {
            for (int x = 0; x < x_size; ++x)
            {
                int vertexNoM_M = vertexCount;
                int vertexNoM_P = vertexCount + 1;
                // The row stride is x_size + 1, e.g. with 16 the first quad uses vertices 0, 1, 17
                // and 18.
                int vertexNoP_M = vertexCount + x_size + 1;
                int vertexNoP_P = vertexCount + x_size + 2;

                vh.AddTriangle(vertexNoM_M, vertexNoP_M, vertexNoM_P);
                vh.AddTriangle(vertexNoM_P, vertexNoP_M, vertexNoP_P);

                vertexCount++;
            }

            // Skips the last vertex of each row, which starts no quad.
            vertexCount++;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // Resets the roll parameter once at startup.
        material.SetFloat("_ROLL", 0);

    }

    void Update()
    {
        Canvas canvas = GetComponentInParent<Canvas>();


        if (material != null && canvas != null)
        {
            //这里用 材料 指定x起始位置和圆心的y，每帧都设置补正一下以应对各种情况。
            Rect r = clipper.GetCanvasRect(rectTransform, canvas);
            // Left edge plus width times pivot.x gives the pivot's canvas x, e.g. left -256, width
            // 512, pivot 0.5 gives 0; _Y_START is the bottom edge.
            material.SetFloat("_X_START", r.x + rectTransform.sizeDelta.x * rectTransform.pivot.x);
            material.SetFloat("_Y_START", r.y);
        }
    }

}

internal class RectangularVertexClipper
{
    /// <summary>
    /// Reused buffers, so GetCanvasRect allocates no arrays per frame.
    /// </summary>
    private readonly Vector3[] m_WorldCorners = new Vector3[4];
    private readonly Vector3[] m_CanvasCorners = new Vector3[4];

    public Rect GetCanvasRect(RectTransform t, Canvas c)
    {
        // An empty rectangle is returned when there is no canvas.
        if (c == null)
            return new Rect();
        t.GetWorldCorners(m_WorldCorners);
        Transform transform = c.GetComponent<Transform>();
        for (int i = 0; i < 4; ++i)
            m_CanvasCorners[i] = transform.InverseTransformPoint(m_WorldCorners[i]);

        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so corners 0 and 2
        // span the rectangle in the canvas's local space.
        return new Rect(m_CanvasCorners[0].x, m_CanvasCorners[0].y, m_CanvasCorners[2].x - m_CanvasCorners[0].x, m_CanvasCorners[2].y - m_CanvasCorners[0].y);
    }
}
