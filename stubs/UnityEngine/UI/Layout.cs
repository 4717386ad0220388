// Stand-in for Unity's UI layout and scrolling (engine stand-in): layout groups, LayoutElement, ContentSizeFitter, ScrollRect; layout runs at the end of each frame.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unity's LayoutElement also implements ILayoutElement, with min, preferred and flexible sizes
    /// and a layout priority. This one can only take a child out of layout through ignoreLayout.
    /// </summary>
    public class LayoutElement : UIBehaviour, ILayoutIgnorer
    {
        [SerializeField] bool m_IgnoreLayout;
        protected LayoutElement() { }
        public virtual bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }
    }

    public abstract class LayoutGroup : UIBehaviour, ILayoutElement
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        Vector2 m_TotalMin, m_TotalPreferred;

        protected LayoutGroup() { }

        public RectOffset padding { get => m_Padding; set => m_Padding = value ?? new RectOffset(); }
        public TextAnchor childAlignment { get => m_ChildAlignment; set => m_ChildAlignment = value; }
        protected RectTransform rectTransform => (RectTransform)transform;

        // Active RectTransform children that no enabled ILayoutIgnorer takes out of the layout.
        protected List<RectTransform> rectChildren
        {
            get
            {
                var list = new List<RectTransform>();
                for (int i = 0; i < transform.childCount; i++)
                {
                    if (!(transform.GetChild(i) is RectTransform rt) || !rt.gameObject.activeInHierarchy) continue;
                    bool ignored = false;
                    foreach (ILayoutIgnorer ig in rt.GetComponents<ILayoutIgnorer>())
                        if ((!(ig is Behaviour b) || b.isActiveAndEnabled) && ig.ignoreLayout) { ignored = true; break; }
                    if (!ignored) list.Add(rt);
                }
                return list;
            }
        }

        public virtual void CalculateLayoutInputHorizontal() { }
        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();
        public virtual float minWidth => GetTotalMinSize(0);
        public virtual float preferredWidth => GetTotalPreferredSize(0);
        public virtual float minHeight => GetTotalMinSize(1);
        public virtual float preferredHeight => GetTotalPreferredSize(1);

        protected float GetTotalMinSize(int axis) => axis == 0 ? m_TotalMin.x : m_TotalMin.y;
        protected float GetTotalPreferredSize(int axis) => axis == 0 ? m_TotalPreferred.x : m_TotalPreferred.y;
        /// <summary>
        /// totalFlexible is dropped here. Unity keeps it and reports it as flexibleWidth and
        /// flexibleHeight, but this stub has no flexible sizes at all.
        /// </summary>
        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            if (axis == 0) { m_TotalMin.x = totalMin; m_TotalPreferred.x = totalPreferred; }
            else { m_TotalMin.y = totalMin; m_TotalPreferred.y = totalPreferred; }
        }

        // 0 = start (left/top), 0.5 = middle, 1 = end (right/bottom) for the alignment on that axis.
        protected float GetAlignmentOnAxis(int axis) => axis == 0 ? ((int)m_ChildAlignment % 3) * 0.5f : ((int)m_ChildAlignment / 3) * 0.5f;
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float required = requiredSpaceWithoutPadding + (axis == 0 ? m_Padding.horizontal : m_Padding.vertical);
            float available = axis == 0 ? rectTransform.rect.width : rectTransform.rect.height;
            return (axis == 0 ? m_Padding.left : m_Padding.top) + (available - required) * GetAlignmentOnAxis(axis);
        }

        // Places a child so that its edge is pos from the left (axis 0) or top (axis 1) of this rect.
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos)
        {
            if (rect == null) return;
            // Only localPosition moves here. Unity also sets the child's anchors to the top-left
            // and places it with SetInsetAndSizeFromParentEdge.
            Rect own = rectTransform.rect, child = rect.rect;
            Vector3 p = rect.localPosition;
            if (axis == 0) p.x = own.xMin + pos + child.width * rect.pivot.x;
            else p.y = own.yMax - pos - child.height * (1f - rect.pivot.y);
            rect.localPosition = p;
        }

        /// <summary>
        /// Unity rebuilds layout only when an element is marked dirty, through LayoutRebuilder
        /// during the canvas update. This stub recomputes it every frame in LateUpdate.
        /// </summary>
        protected virtual void LateUpdate()
        {
            CalculateLayoutInputHorizontal();
            SetLayoutHorizontal();
            CalculateLayoutInputVertical();
            SetLayoutVertical();
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing = 0f;
        public float spacing { get => m_Spacing; set => m_Spacing = value; }

        protected static float ChildSize(RectTransform child, int axis) => axis == 0 ? child.rect.width : child.rect.height;

        /// <summary>
        /// Children keep their current rect sizes. Unity reads their layout sizes and can resize or
        /// expand them (childControlWidth, childForceExpand), which never happens here.
        /// </summary>
        protected void CalcAlongAxis(int axis, bool isVertical)
        {
            float pad = axis == 0 ? m_Padding.horizontal : m_Padding.vertical;
            bool alongOther = isVertical ^ (axis == 1);
            float total = pad;
            List<RectTransform> children = rectChildren;
            for (int i = 0; i < children.Count; i++)
            {
                float size = ChildSize(children[i], axis);
                if (alongOther) total = Mathf.Max(size + pad, total);
                else total += size + (i > 0 ? m_Spacing : 0f);
            }
            SetLayoutInputForAxis(total, total, 0f, axis);
        }

        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            List<RectTransform> children = rectChildren;
            bool alongOther = isVertical ^ (axis == 1);
            if (alongOther)
            {
                float inner = (axis == 0 ? rectTransform.rect.width - m_Padding.horizontal : rectTransform.rect.height - m_Padding.vertical);
                foreach (RectTransform child in children)
                    SetChildAlongAxis(child, axis, (axis == 0 ? m_Padding.left : m_Padding.top) + (inner - ChildSize(child, axis)) * GetAlignmentOnAxis(axis));
                return;
            }
            float pad = axis == 0 ? m_Padding.horizontal : m_Padding.vertical;
            float pos = GetStartOffset(axis, GetTotalPreferredSize(axis) - pad);
            foreach (RectTransform child in children)
            {
                SetChildAlongAxis(child, axis, pos);
                pos += ChildSize(child, axis) + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected HorizontalLayoutGroup() { }
        public override void CalculateLayoutInputHorizontal() { base.CalculateLayoutInputHorizontal(); CalcAlongAxis(0, false); }
        public override void CalculateLayoutInputVertical() => CalcAlongAxis(1, false);
        public override void SetLayoutHorizontal() => SetChildrenAlongAxis(0, false);
        public override void SetLayoutVertical() => SetChildrenAlongAxis(1, false);
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected VerticalLayoutGroup() { }
        public override void CalculateLayoutInputHorizontal() { base.CalculateLayoutInputHorizontal(); CalcAlongAxis(0, true); }
        public override void CalculateLayoutInputVertical() => CalcAlongAxis(1, true);
        public override void SetLayoutHorizontal() => SetChildrenAlongAxis(0, true);
        public override void SetLayoutVertical() => SetChildrenAlongAxis(1, true);
    }

    /// <summary>
    /// Unity exposes horizontalFit and verticalFit properties and honours layoutPriority. Here the
    /// fit modes come only from serialized fields, and the largest size of any enabled element
    /// wins.
    /// </summary>
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        [SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;
        [SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;

        protected ContentSizeFitter() { }

        public virtual void SetLayoutHorizontal() => Fit(0);
        public virtual void SetLayoutVertical() => Fit(1);

        // Sizes the rect to the largest min or preferred size that the layout elements on this object report.
        void Fit(int axis)
        {
            FitMode mode = axis == 0 ? m_HorizontalFit : m_VerticalFit;
            if (mode == FitMode.Unconstrained) return;
            float size = 0f;
            foreach (ILayoutElement e in GetComponents<ILayoutElement>())
            {
                if (e is Behaviour b && !b.isActiveAndEnabled) continue;
                if (axis == 0) e.CalculateLayoutInputHorizontal(); else e.CalculateLayoutInputVertical();
                float min = axis == 0 ? e.minWidth : e.minHeight;
                float v = mode == FitMode.MinSize ? min : Mathf.Max(min, axis == 0 ? e.preferredWidth : e.preferredHeight);
                size = Mathf.Max(size, v);
            }
            ((RectTransform)transform).SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
        }

        protected virtual void LateUpdate() { SetLayoutHorizontal(); SetLayoutVertical(); }
    }

    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] float m_DecelerationRate = 0.1f;
        [SerializeField] float m_ScrollSensitivity = 1f;
        Vector2 m_Velocity, m_PointerStart, m_ContentStart, m_PrevPosition;
        bool m_Dragging;

        protected ScrollRect() { }

        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }

        float Scale { get { Canvas c = GetComponentInParent<Canvas>(); return c != null && c.scaleFactor > 0 ? c.scaleFactor : 1f; } }

        /// <summary>
        /// Content moves without limit here. Unity also keeps it within the viewport according to
        /// movementType (elastic or clamped), and this stub has no viewport, bounds or scrollbars.
        /// </summary>
        void MoveContentTo(Vector2 position)
        {
            if (m_Content == null) return;
            Vector2 now = m_Content.anchoredPosition;
            if (!m_Horizontal) position.x = now.x;
            if (!m_Vertical) position.y = now.y;
            if (position != now) m_Content.anchoredPosition = position;
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) m_Velocity = Vector2.zero;
        }
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            m_PointerStart = eventData.position;
            m_ContentStart = m_Content.anchoredPosition;
            m_PrevPosition = m_ContentStart;
            m_Dragging = true;
        }
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            MoveContentTo(m_ContentStart + (eventData.position - m_PointerStart) / Scale);
        }
        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) m_Dragging = false;
        }
        // Wheel up shows what is above (content moves down); a horizontal-only view scrolls with either wheel axis.
        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || m_Content == null) return;
            Vector2 delta = data.scrollDelta;
            // Unity lets a vertical-only view scroll with a sideways wheel when that delta is the
            // larger one. Here the horizontal part is simply dropped.
            if (m_Vertical && !m_Horizontal) delta.x = 0;
            if (m_Horizontal && !m_Vertical) { if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y; delta.y = 0; }
            MoveContentTo(m_Content.anchoredPosition - delta * m_ScrollSensitivity);
        }

        // Inertia: after a drag (or when velocity is set) the content keeps moving, and keeps a tenth of its speed after a second.
        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            float dt = Time.unscaledDeltaTime;
            if (dt <= 0) return;
            Vector2 pos = m_Content.anchoredPosition;
            if (m_Dragging)
            {
                if (m_Inertia) m_Velocity = Vector2.Lerp(m_Velocity, (pos - m_PrevPosition) / dt, dt * 10f);
            }
            else if (m_Velocity != Vector2.zero)
            {
                if (!m_Inertia) m_Velocity = Vector2.zero;
                else
                {
                    MoveContentTo(pos + m_Velocity * dt);
                    m_Velocity *= Mathf.Pow(m_DecelerationRate, dt);
                    if (Mathf.Abs(m_Velocity.x) < 1f) m_Velocity.x = 0;
                    if (Mathf.Abs(m_Velocity.y) < 1f) m_Velocity.y = 0;
                }
            }
            m_PrevPosition = m_Content.anchoredPosition;
        }
    }
}
