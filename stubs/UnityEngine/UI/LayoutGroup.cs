// Engine stand-in: UnityEngine.UI.LayoutGroup, HorizontalOrVerticalLayoutGroup, HorizontalLayoutGroup,
// VerticalLayoutGroup and GridLayoutGroup; written from their callers in src.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Places the active children of its object. The stand-in's simple layout: children are put one after the other
    /// from the upper-left corner inside the padding (childAlignment UpperLeft). A child's size on each axis is
    /// taken from its enabled LayoutElement (the larger of preferred and min, when one is set) and otherwise stays
    /// its own current size; flexible sizes and force-expand are not modelled. As Unity drives them, a placed
    /// child's anchors move to the group's upper-left corner.
    /// The layout runs when CalculateLayoutInput*/SetLayout* are called, and in LateUpdate whenever its inputs
    /// (children, their sizes, padding, spacing, the group's size) changed since the last run.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField]
        protected RectOffset m_Padding = new RectOffset();

        [NonSerialized]
        private readonly List<RectTransform> m_RectChildren = new List<RectTransform>();

        [NonSerialized]
        private float[] m_TotalMin = new float[2];

        [NonSerialized]
        private float[] m_TotalPreferred = new float[2];

        [NonSerialized]
        private List<float> m_LastInputs;

        public RectOffset padding
        {
            get { return m_Padding; }
            set { m_Padding = value ?? new RectOffset(); }
        }

        public virtual float minWidth
        {
            get { return m_TotalMin[0]; }
        }

        public virtual float preferredWidth
        {
            get { return m_TotalPreferred[0]; }
        }

        public virtual float minHeight
        {
            get { return m_TotalMin[1]; }
        }

        public virtual float preferredHeight
        {
            get { return m_TotalPreferred[1]; }
        }

        protected RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        /// <summary>The active children that take part in the layout, in sibling order.</summary>
        protected List<RectTransform> rectChildren
        {
            get { return m_RectChildren; }
        }

        /// <summary>Collects the children and computes the group's width from them.</summary>
        public virtual void CalculateLayoutInputHorizontal()
        {
            m_RectChildren.Clear();
            for (int i = 0; i < transform.childCount; i++)
            {
                RectTransform child = transform.GetChild(i) as RectTransform;
                if (child != null && child.gameObject.activeInHierarchy)
                {
                    m_RectChildren.Add(child);
                }
            }
        }

        /// <summary>Computes the group's height from its children.</summary>
        public abstract void CalculateLayoutInputVertical();

        /// <summary>Places and sizes the children along x.</summary>
        public abstract void SetLayoutHorizontal();

        /// <summary>Places and sizes the children along y.</summary>
        public abstract void SetLayoutVertical();

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, int axis)
        {
            m_TotalMin[axis] = totalMin;
            m_TotalPreferred[axis] = Mathf.Max(totalMin, totalPreferred);
        }

        /// <summary>The child's size on an axis: its LayoutElement's size when set, else its current size.</summary>
        protected static float GetChildSize(RectTransform child, int axis)
        {
            LayoutElement element = child.GetComponent<LayoutElement>();
            if (element != null && element.enabled)
            {
                float size = axis == 0 ? Mathf.Max(element.minWidth, element.preferredWidth) : Mathf.Max(element.minHeight, element.preferredHeight);
                if (size >= 0f)
                {
                    return size;
                }
            }
            Rect r = child.rect;
            return axis == 0 ? r.width : r.height;
        }

        /// <summary>
        /// Puts the child at pos from the group's left (axis 0) or top (axis 1) edge with the given size, anchored to that
        /// edge as Unity does.
        /// </summary>
        protected void SetChildAlongAxis(RectTransform child, int axis, float pos, float size)
        {
            Vector2 anchorMin = child.anchorMin;
            Vector2 anchorMax = child.anchorMax;
            float edge = axis == 0 ? 0f : 1f;
            if (axis == 0 ? (anchorMin.x != edge || anchorMax.x != edge) : (anchorMin.y != edge || anchorMax.y != edge))
            {
                child.anchorMin = axis == 0 ? new Vector2(edge, anchorMin.y) : new Vector2(anchorMin.x, edge);
                child.anchorMax = axis == 0 ? new Vector2(edge, anchorMax.y) : new Vector2(anchorMax.x, edge);
            }
            Vector2 sizeDelta = child.sizeDelta;
            if ((axis == 0 ? sizeDelta.x : sizeDelta.y) != size)
            {
                child.sizeDelta = axis == 0 ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
            }
            Vector2 position = child.anchoredPosition;
            float target = axis == 0 ? pos + size * child.pivot.x : -pos - size * (1f - child.pivot.y);
            if (Mathf.Abs((axis == 0 ? position.x : position.y) - target) > 0.0001f)
            {
                child.anchoredPosition = axis == 0 ? new Vector2(target, position.y) : new Vector2(position.x, target);
            }
        }

        /// <summary>Values the layout depends on, to tell whether it has to run again.</summary>
        protected virtual void AddLayoutInputs(List<float> inputs)
        {
            inputs.Add(m_Padding.left);
            inputs.Add(m_Padding.right);
            inputs.Add(m_Padding.top);
            inputs.Add(m_Padding.bottom);
            Rect own = rectTransform.rect;
            inputs.Add(own.width);
            inputs.Add(own.height);
            for (int i = 0; i < transform.childCount; i++)
            {
                RectTransform child = transform.GetChild(i) as RectTransform;
                if (child != null && child.gameObject.activeInHierarchy)
                {
                    inputs.Add(child.GetInstanceID());
                    inputs.Add(GetChildSize(child, 0));
                    inputs.Add(GetChildSize(child, 1));
                }
            }
        }

        /// <summary>Runs the whole layout now: inputs and placement, x first.</summary>
        internal void Rebuild()
        {
            CalculateLayoutInputHorizontal();
            SetLayoutHorizontal();
            CalculateLayoutInputVertical();
            SetLayoutVertical();
        }

        private void LateUpdate()
        {
            var inputs = new List<float>();
            AddLayoutInputs(inputs);
            if (m_LastInputs != null && SameInputs(inputs, m_LastInputs))
            {
                return;
            }
            Rebuild();
            inputs.Clear();
            AddLayoutInputs(inputs);
            m_LastInputs = inputs;
        }

        private static bool SameInputs(List<float> a, List<float> b)
        {
            if (a.Count != b.Count)
            {
                return false;
            }
            for (int i = 0; i < a.Count; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>Lays its children out in a row or a column with spacing between them.</summary>
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField]
        protected float m_Spacing;

        public float spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }

        /// <summary>Along the main axis the sizes add up with spacing; across it the largest child counts.</summary>
        protected void CalcAlongAxis(int axis, bool isVertical)
        {
            float paddingSize = axis == 0 ? m_Padding.left + m_Padding.right : m_Padding.top + m_Padding.bottom;
            bool alongMainAxis = (axis == 1) == isVertical;
            float total = 0f;
            for (int i = 0; i < rectChildren.Count; i++)
            {
                float size = GetChildSize(rectChildren[i], axis);
                total = alongMainAxis ? total + size + (i > 0 ? m_Spacing : 0f) : Mathf.Max(total, size);
            }
            SetLayoutInputForAxis(paddingSize + total, paddingSize + total, axis);
        }

        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            bool alongMainAxis = (axis == 1) == isVertical;
            float pos = axis == 0 ? m_Padding.left : m_Padding.top;
            foreach (RectTransform child in rectChildren)
            {
                float size = GetChildSize(child, axis);
                SetChildAlongAxis(child, axis, pos, size);
                if (alongMainAxis)
                {
                    pos += size + m_Spacing;
                }
            }
        }

        protected override void AddLayoutInputs(List<float> inputs)
        {
            base.AddLayoutInputs(inputs);
            inputs.Add(m_Spacing);
        }
    }

    /// <summary>Lays its children out left to right.</summary>
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            CalcAlongAxis(0, false);
        }

        public override void CalculateLayoutInputVertical()
        {
            CalcAlongAxis(1, false);
        }

        public override void SetLayoutHorizontal()
        {
            SetChildrenAlongAxis(0, false);
        }

        public override void SetLayoutVertical()
        {
            SetChildrenAlongAxis(1, false);
        }
    }

    /// <summary>Lays its children out top to bottom.</summary>
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            CalcAlongAxis(0, true);
        }

        public override void CalculateLayoutInputVertical()
        {
            CalcAlongAxis(1, true);
        }

        public override void SetLayoutHorizontal()
        {
            SetChildrenAlongAxis(0, true);
        }

        public override void SetLayoutVertical()
        {
            SetChildrenAlongAxis(1, true);
        }
    }

    /// <summary>
    /// Lays its children out in cells of cellSize, row by row from the upper-left corner, as many columns as fit in
    /// its width (the flexible constraint).
    /// </summary>
    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField]
        protected Vector2 m_CellSize = new Vector2(100f, 100f);

        [SerializeField]
        protected Vector2 m_Spacing = Vector2.zero;

        public Vector2 cellSize
        {
            get { return m_CellSize; }
            set { m_CellSize = value; }
        }

        public Vector2 spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }

        /// <summary>Columns that fit in the current width (at least one).</summary>
        private int ColumnCount
        {
            get
            {
                float width = rectTransform.rect.width;
                float available = width - (m_Padding.left + m_Padding.right) + m_Spacing.x + 0.001f;
                float step = m_CellSize.x + m_Spacing.x;
                return step <= 0f ? Mathf.Max(1, rectChildren.Count) : Mathf.Max(1, Mathf.FloorToInt(available / step));
            }
        }

        /// <summary>Min width is one column; preferred is a square arrangement (ceil of the square root of the count).</summary>
        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            int preferredColumns = Mathf.CeilToInt((float)Math.Sqrt(rectChildren.Count));
            float paddingSize = m_Padding.left + m_Padding.right;
            SetLayoutInputForAxis(paddingSize + Span(1, m_CellSize.x, m_Spacing.x), paddingSize + Span(preferredColumns, m_CellSize.x, m_Spacing.x), 0);
        }

        /// <summary>Height of the rows the children need at the current width.</summary>
        public override void CalculateLayoutInputVertical()
        {
            int rows = Mathf.CeilToInt(rectChildren.Count / (float)ColumnCount);
            float height = m_Padding.top + m_Padding.bottom + Span(rows, m_CellSize.y, m_Spacing.y);
            SetLayoutInputForAxis(height, height, 1);
        }

        public override void SetLayoutHorizontal()
        {
            SetCells(0);
        }

        public override void SetLayoutVertical()
        {
            SetCells(1);
        }

        private void SetCells(int axis)
        {
            int columns = ColumnCount;
            for (int i = 0; i < rectChildren.Count; i++)
            {
                if (axis == 0)
                {
                    SetChildAlongAxis(rectChildren[i], 0, m_Padding.left + (i % columns) * (m_CellSize.x + m_Spacing.x), m_CellSize.x);
                }
                else
                {
                    SetChildAlongAxis(rectChildren[i], 1, m_Padding.top + (i / columns) * (m_CellSize.y + m_Spacing.y), m_CellSize.y);
                }
            }
        }

        private static float Span(int count, float cell, float spacing)
        {
            return count <= 0 ? 0f : count * cell + (count - 1) * spacing;
        }

        protected override void AddLayoutInputs(List<float> inputs)
        {
            base.AddLayoutInputs(inputs);
            inputs.Add(m_CellSize.x);
            inputs.Add(m_CellSize.y);
            inputs.Add(m_Spacing.x);
            inputs.Add(m_Spacing.y);
        }
    }
}
