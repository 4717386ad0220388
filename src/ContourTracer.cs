using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Traces the outlines of a texture's opaque pixels into closed paths for a PolygonCollider2D. Each path runs
/// along pixel edges with the opaque side on its left, in units: pixels counted from the pivot (a fraction of the
/// texture's size) divided by pixelsPerUnit.
/// </summary>
public class ContourTracer
{
    private readonly List<Vector2[]> m_paths = new List<Vector2[]>();

    public int pathCount
    {
        get { return m_paths.Count; }
    }

    public Vector2[] GetPath(int index)
    {
        return m_paths[index];
    }

    /// <summary>
    /// A pixel is opaque when its alpha is above one half. gapLength keeps one corner in that many along a path (0
    /// counts as 1); a corner whose turn (the cross product of its two edges, in pixels) is not above product is
    /// dropped, so straight runs become one edge.
    /// </summary>
    public void Trace(Texture2D texture, Vector2 pivot, float pixelsPerUnit, uint gapLength, float product)
    {
        m_paths.Clear();
        int w = texture.width, h = texture.height;
        bool[] solid = new bool[w * h];
        for (int y = 0; y < h; y++)
        {
            for (int x = 0; x < w; x++)
            {
                solid[y * w + x] = texture.GetPixel(x, y).a > 0.5f;
            }
        }
        System.Func<int, int, bool> at = (x, y) => x >= 0 && y >= 0 && x < w && y < h && solid[y * w + x];

        // Directed boundary edges between corners (corner key = y * (w + 1) + x), opaque side on the left.
        var edges = new Dictionary<int, List<int>>();
        System.Action<int, int, int, int> add = (x0, y0, x1, y1) =>
        {
            int from = y0 * (w + 1) + x0;
            if (!edges.TryGetValue(from, out List<int> list))
            {
                edges[from] = list = new List<int>();
            }
            list.Add(y1 * (w + 1) + x1);
        };
        for (int y = 0; y < h; y++)
        {
            for (int x = 0; x < w; x++)
            {
                if (!at(x, y)) continue;
                if (!at(x, y - 1)) add(x, y, x + 1, y);
                if (!at(x + 1, y)) add(x + 1, y, x + 1, y + 1);
                if (!at(x, y + 1)) add(x + 1, y + 1, x, y + 1);
                if (!at(x - 1, y)) add(x, y + 1, x, y);
            }
        }

        int step = (int)System.Math.Max(1u, gapLength);
        while (edges.Count > 0)
        {
            var loop = new List<int>();
            int start = 0;
            foreach (int key in edges.Keys) { start = key; break; }
            int cur = start;
            do
            {
                loop.Add(cur);
                List<int> next = edges[cur];
                int to = next[next.Count - 1];
                next.RemoveAt(next.Count - 1);
                if (next.Count == 0) edges.Remove(cur);
                cur = to;
            } while (cur != start && edges.ContainsKey(cur));

            var points = new List<Vector2>();
            for (int i = 0; i < loop.Count; i++)
            {
                int prev = loop[(i + loop.Count - 1) % loop.Count], p = loop[i], next = loop[(i + 1) % loop.Count];
                float ax = p % (w + 1) - prev % (w + 1), ay = p / (w + 1) - prev / (w + 1);
                float bx = next % (w + 1) - p % (w + 1), by = next / (w + 1) - p / (w + 1);
                if (Mathf.Abs(ax * by - ay * bx) <= product) continue;
                points.Add(new Vector2((p % (w + 1) - pivot.x * w) / pixelsPerUnit, (p / (w + 1) - pivot.y * h) / pixelsPerUnit));
            }
            var kept = new List<Vector2>();
            for (int i = 0; i < points.Count; i += step)
            {
                kept.Add(points[i]);
            }
            m_paths.Add(kept.ToArray());
        }
    }
}
