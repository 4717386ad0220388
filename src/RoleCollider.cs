/*
 * Gives the character model 2D colliders that track its on-screen shape. At Start, InitMain reads
 * the role type from the scene cache and builds colliders in one of four ways: one BoxCollider2D
 * per renderer for Live2D, skinned or 3D models, or a single PolygonCollider2D for a talking head.
 * Every FixedUpdate, UpdateMain resizes them. Box colliders come from each renderer's bounds,
 * scaled by the main camera, and the polygon comes from tracing the talking head's output texture.
 * m_renderers and m_colliders are parallel lists, so entry i of one always pairs with entry i of
 * the other.
 */
using System.Collections.Generic;
using UnityEngine;
using AppMain;

public class RoleCollider : MonoBehaviour
{
    private RoleType m_role_type;

    private List<Renderer> m_renderers = new List<Renderer>();
    private List<BoxCollider2D> m_colliders = new List<BoxCollider2D>();

    //--------------------------------------TalkingHead----------------------
    private ContourTracer m_tracer = new ContourTracer();
    /// <summary>
    /// Single polygon collider for the talking-head role, placed on its own child object named
    /// "Collider".
    /// </summary>
    private PolygonCollider2D m_talking_head_collider;
    private TalkHeadRawImg m_talking_head_img;
    private float m_talking_head_x;

    /// <summary>
    /// must same with GiftDropPreviewMediator.m_preview_camera
    /// </summary>
    private const float gift_drop_camera_orthographicSize = 4f;

    void InitMain()
    {
        // The role type is read once here; UpdateMain switches on this cached value every physics
        // step.
        m_role_type = (RoleType)SceneData.data.cache.roleType;
        Debug.Log($"[RoleCollider][InitMain]m_role_type = {m_role_type}");
        switch (m_role_type)
        {
            case RoleType.Live2D:
                //遍历所有带有 ICubismRenderer 脚本的物体
                InitLive2D();
                break;
            case RoleType.Custom:
            case RoleType.WELTERIA:
                InitSkinMesh();
                break;
            case RoleType.Default:
            case RoleType.VRM:
                Init3D();
                break;
            case RoleType.TALKINGHEAD:
                InitTalkingHead();
                break;
        }
    }

    //-----------------------------methods-------------------------
    private void InitLive2D()
    {
        // Colliders are built only when the first child has a "Drawables" child; otherwise both
        // lists stay empty and the per-step update has nothing to do.
        if (this.gameObject.transform.GetChild(0).Find("Drawables") != null)
        {
            transform.GetComponentsInChildren(true, m_renderers);
            Debug.Log($"[RoleCollider][InitLive2D] origin renderer count = {m_renderers.Count}");
            // Above 100 renderers, only the 100 with the largest bounds keep colliders. Negating
            // CompareTo sorts by size descending, e.g. sizes 3, 10, 5 become 10, 5, 3.
            if (m_renderers.Count > 100)
            {
                m_renderers.Sort((x, y) =>
                {
                    var xx = x.bounds;
                    var yy = y.bounds;
                    return -xx.size.magnitude.CompareTo(yy.size.magnitude);
                });
                var maxColliderTryCount = 100;
                if (m_renderers.Count - maxColliderTryCount > 0)
                {
                    m_renderers.RemoveRange(maxColliderTryCount, m_renderers.Count - maxColliderTryCount);
                }
            }
            foreach (var target in m_renderers)
            {
                var collider = target.gameObject.AddComponent<BoxCollider2D>();
                // Each collider starts with its renderer's enabled state, and UpdateCollilder2D
                // keeps the two in step.
                collider.enabled = target.enabled;
                m_colliders.Add(collider);
            }
        }
    }

    private void InitSkinMesh()
    {
        // Passing true also collects inactive children, so hidden parts get colliders as well.
        transform.GetComponentsInChildren(true, m_renderers);
        foreach (var target in m_renderers)
        {
            var collider = target.gameObject.AddComponent<BoxCollider2D>();
            collider.enabled = target.enabled;
            m_colliders.Add(collider);
        }
    }

    private void InitTalkingHead()
    {
        GameObject go = new GameObject("Collider");
        go.transform.SetParent(this.transform, false);
        m_talking_head_collider = go.AddComponent<PolygonCollider2D>();
        m_talking_head_img = GetComponentInChildren<TalkHeadRawImg>();
        m_talking_head_x = m_talking_head_img.rectTransform.sizeDelta.x;
    }

    private void Init3D()
    {
        // Only active renderers are collected here, and each collider sits on a new child named
        // "collider" rather than on the renderer itself.
        transform.GetComponentsInChildren(false, m_renderers);
        foreach (var target in m_renderers)
        {
            GameObject go = new GameObject("collider");
            go.transform.parent = target.transform;
            // The child is placed at the world origin, and the offset computed in
            // UpdateCollilder3D is measured from there.
            go.transform.position = Vector3.zero;
            var collider = go.AddComponent<BoxCollider2D>();
            m_colliders.Add(collider);
        }
    }

    private Transform FindChild(Transform parent, string name)
    {
        // Depth-first search: it checks direct children by name first, then recurses into each
        // child in order, and returns null if nothing matches.
        Transform result = parent.Find(name);
        if (result != null)
            return result;
        for (int i = 0; i < parent.childCount; i++)
        {
            result = FindChild(parent.GetChild(i), name);
            if (result != null)
                return result;
        }
        return null;
    }


    void UpdateMain()
    {
        switch (m_role_type)
        {
            case RoleType.Live2D:
            case RoleType.Custom:
            case RoleType.WELTERIA:
                UpdateCollilder2D();
                break;
            case RoleType.Default:
            case RoleType.VRM:
                UpdateCollilder3D();
                break;
            case RoleType.TALKINGHEAD:
                UpdateTalkingHead();
                break;
        }
    }

    void UpdateTalkingHead()
    {

        if (m_talking_head_img != null && m_talking_head_collider != null)
        {
            if (TalkingHeadHandler.Instance == null)
            {
                return;
            }
            // The output texture is shrunk to 64×64 before tracing to keep per-step contour work
            // small; Resize reuses one buffer each call.
            var texture = Resize(TalkingHeadHandler.Instance.m_OutputTex, 64, 64);
            if (texture == null)
            {
                return;
            }
            m_tracer.Trace(texture, Vector2.one * 0.5f, 64f, 1u, 0f);
            // Starts with one path per traced contour and then drops any with fewer than 3 points,
            // which cannot form a polygon. For contours of 5, 2 and 7 points, pathCount ends at 2,
            // with slots 0 and 1 holding the 5- and 7-point paths.
            m_talking_head_collider.pathCount = m_tracer.pathCount;
            int pathIndex = 0;
            for (int i = 0; i < m_tracer.pathCount; i++)
            {
                if (m_tracer.GetPath(i).Length < 3)
                {
                    m_talking_head_collider.pathCount--;
                }
                else
                {
                    m_talking_head_collider.SetPath(pathIndex, m_tracer.GetPath(i));
                    pathIndex++;
                }
            }
            if (m_talking_head_collider != null)
            {
                Debug.Log(m_talking_head_img.rectTransform.sizeDelta.x);
                // Scale is 4 × image width × 4 / Screen.width; for a 480-pixel-wide image on a
                // 1920-pixel screen that gives 4.
                m_talking_head_collider.gameObject.transform.localScale =
                    gift_drop_camera_orthographicSize
                    * Vector2.one * m_talking_head_img.rectTransform.sizeDelta.x * gift_drop_camera_orthographicSize
                    / Screen.width;
                // Maps the object's screen-pixel position to the range −7.111111..7.111111
                // horizontally and −4..4 vertically. Lerp clamps, so positions off screen are
                // pinned to the edges; the screen centre maps to (0, 0).
                m_talking_head_collider.gameObject.transform.position =
                    new Vector3(
                        Mathf.Lerp(-7.111111f, 7.111111f, transform.position.x / Screen.width),
                        Mathf.Lerp(-4f, 4f, transform.position.y / Screen.height)
                    );
            }
        }
    }

    /// <summary>
    /// 2D碰撞器更新: size和offset
    /// </summary>
    void UpdateCollilder2D()
    {
        // Scales bounds by 4 / orthographicSize, e.g. 0.5 when the main camera's size is 8.
        var ratio = 4 / Camera.main.orthographicSize;//居中算法
        for (int i = 0; i < m_renderers.Count; i++)
        {
            m_colliders[i].enabled = m_renderers[i].enabled;
            // Renderers with bounds extents above 5000 get a zero-sized collider at zero offset,
            // so they take no part in collisions.
            if (m_renderers[i].bounds.extents.magnitude > 5000)
            {
                m_colliders[i].size = Vector2.zero;
                m_colliders[i].offset = Vector2.zero;
            }
            else
            {
                // Near-zero x scale skips the update, since the size and offset below divide by
                // it; the collider then keeps its previous values.
                if (m_renderers[i].transform.lossyScale.x > 0.000001)
                {
                    //更新bounds
                    m_colliders[i].size = m_renderers[i].bounds.extents * ratio / m_renderers[i].transform.lossyScale.x;
                    // The offset is the bounds centre shifted by the camera's x and y, scaled by
                    // the ratio, made relative to the renderer's position and divided by its scale
                    // to give local collider units.
                    m_colliders[i].offset = ((m_renderers[i].bounds.center
                                              + new Vector3(-Camera.main.transform.position.x, -Camera.main.transform.position.y, 0))
                                             * ratio - m_renderers[i].transform.position) / m_renderers[i].transform.lossyScale.x;
                }
            }
        }
    }

    void UpdateCollilder3D()
    {
        Vector3 pos = Camera.main.worldToCameraMatrix * Camera.main.transform.position;
        // The ratio is 4 × the field of view divided by the camera's own position expressed in
        // view space (pos.z).
        var ratio = 4 * Camera.main.fieldOfView / pos.z;
        for (int i = 0; i < m_renderers.Count; i++)
        {
            m_colliders[i].size = m_renderers[i].bounds.extents * ratio /
                m_renderers[i].transform.lossyScale.x;
            m_colliders[i].offset = (m_renderers[i].bounds.center
                                     + new Vector3(-pos.x, -pos.y, 0))
                                    * ratio
                                    / m_renderers[i].transform.lossyScale.x
                                    - m_renderers[i].transform.position
                                    / m_renderers[i].transform.lossyScale.x;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Colliders are created once here; a role type changed later is not picked up.
        InitMain();
    }

    void FixedUpdate()
    {
        // Runs in FixedUpdate so collider shapes change on the physics step.
        UpdateMain();
    }

    /// <summary>
    /// Shared by every Resize call: the returned texture is the same object each time and is
    /// overwritten by the next call.
    /// </summary>
    Texture2D result;
    RenderTexture rt;
    Texture2D Resize(Texture2D texture2D, int targetX, int targetY)
    {
        if (rt == null)
        {
            // The render target is created on first use at the first requested size and reused
            // afterwards.
            rt = new RenderTexture(targetX, targetY, 24, RenderTextureFormat.ARGB32);
        }
        RenderTexture.active = rt;
        Graphics.Blit(texture2D, rt);
        if (result == null)
        {
            result = new Texture2D(targetX, targetY);
        }
        // ReadPixels copies from RenderTexture.active, which was set to rt just above, so the
        // order of these steps matters.
        result.ReadPixels(new Rect(0, 0, targetX, targetY), 0, 0);
        result.Apply();
        return result;

    }
    Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, true);
        Color[] rpixels = result.GetPixels(0);
        float incX = (1.0f / (float)targetWidth);
        float incY = (1.0f / (float)targetHeight);
        for (int px = 0; px < rpixels.Length; px++)
        {
            // Maps a flat pixel index to (x, y) with modulo and floor division, then samples the
            // source bilinearly. With targetWidth 64, px 130 gives x 2 and y 2, sampled at (2/64,
            // 2/64).
            rpixels[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth), incY * ((float)Mathf.Floor(px / targetWidth)));
        }
        result.SetPixels(rpixels, 0);
        result.Apply();
        return result;
    }
}
