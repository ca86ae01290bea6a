// Stands in for UnityEngine.UI layout (LayoutGroup, Horizontal/Vertical/GridLayoutGroup, LayoutElement, LayoutRebuilder, LayoutUtility): no automatic layout; ForceRebuildLayoutImmediate runs a simple upper-left layout.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] bool m_IgnoreLayout;
        [SerializeField] float m_PreferredWidth = -1;
        [SerializeField] float m_PreferredHeight = -1;
        public virtual bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }
        public virtual float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
        public virtual float preferredHeight { get => m_PreferredHeight; set => m_PreferredHeight = value; }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
        protected RectTransform rectTransform => transform as RectTransform;
        [System.NonSerialized] List<RectTransform> m_RectChildren;
        protected List<RectTransform> rectChildren => m_RectChildren ??= new List<RectTransform>();
        Vector2 m_TotalMin, m_TotalPreferred, m_TotalFlexible;
        public virtual float minWidth => m_TotalMin.x;
        public virtual float preferredWidth => m_TotalPreferred.x;
        public virtual float flexibleWidth => m_TotalFlexible.x;
        public virtual float minHeight => m_TotalMin.y;
        public virtual float preferredHeight => m_TotalPreferred.y;
        public virtual float flexibleHeight => m_TotalFlexible.y;

        // Gathers the active children that take part in the layout.
        public virtual void CalculateLayoutInputHorizontal()
        {
            rectChildren.Clear();
            var rt = rectTransform;
            for (int i = 0; i < rt.childCount; i++)
            {
                var c = rt.GetChild(i) as RectTransform;
                if (c == null || !c.gameObject.activeInHierarchy) continue;
                var le = c.GetComponent<LayoutElement>();
                if (le != null && le.IsActive() && le.ignoreLayout) continue;
                rectChildren.Add(c);
            }
        }
        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            if (axis == 0) { m_TotalMin.x = totalMin; m_TotalPreferred.x = totalPreferred; m_TotalFlexible.x = totalFlexible; }
            else { m_TotalMin.y = totalMin; m_TotalPreferred.y = totalPreferred; m_TotalFlexible.y = totalFlexible; }
        }
        // Anchors the child at the parent's top left; pos is measured from there (down for axis 1).
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos) { Place(rect, axis, pos, null); }
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size) { Place(rect, axis, pos, size); }
        static void Place(RectTransform rect, int axis, float pos, float? size)
        {
            if (rect == null) return;
            rect.anchorMin = Vector2.up; rect.anchorMax = Vector2.up;
            Vector2 sd = rect.sizeDelta, ap = rect.anchoredPosition, pv = rect.pivot;
            if (axis == 0) { if (size.HasValue) sd.x = size.Value; rect.sizeDelta = sd; ap.x = pos + sd.x * pv.x; }
            else { if (size.HasValue) sd.y = size.Value; rect.sizeDelta = sd; ap.y = -pos - sd.y * (1f - pv.y); }
            rect.anchoredPosition = ap;
        }
        internal static float Axis(Vector2 v, int axis) => axis == 0 ? v.x : v.y;
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;
        public float spacing { get => m_Spacing; set => m_Spacing = value; }
        public bool childForceExpandWidth { get => m_ChildForceExpandWidth; set => m_ChildForceExpandWidth = value; }
        public bool childForceExpandHeight { get => m_ChildForceExpandHeight; set => m_ChildForceExpandHeight = value; }
        public bool childControlWidth { get => m_ChildControlWidth; set => m_ChildControlWidth = value; }
        public bool childControlHeight { get => m_ChildControlHeight; set => m_ChildControlHeight = value; }

        float ChildSize(RectTransform c, int axis) =>
            (axis == 0 ? m_ChildControlWidth : m_ChildControlHeight) ? LayoutUtility.GetPreferredSize(c, axis) : Axis(c.sizeDelta, axis);

        // Children follow each other along the main axis, spacing apart; across, the largest counts.
        protected void CalcAlongAxis(int axis, bool isVertical)
        {
            bool main = (axis == 1) == isVertical; float total = 0;
            foreach (var c in rectChildren) total = main ? total + ChildSize(c, axis) : Mathf.Max(total, ChildSize(c, axis));
            if (main && rectChildren.Count > 0) total += m_Spacing * (rectChildren.Count - 1);
            total += axis == 0 ? padding.horizontal : padding.vertical;
            // Unity derives the minimum and flexible totals from the children's own minimum and
            // flexible sizes; here the preferred total is reported as the minimum too, and the
            // flexible size is always 0. Example: a vertical group with children 30 and 50 high,
            // spacing 10 and vertical padding 8 reports 30 + 50 + 10 + 8 = 98 for both.
            SetLayoutInputForAxis(total, total, 0, axis);
        }
        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            bool main = (axis == 1) == isVertical, control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            bool expand = axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
            float pos = axis == 0 ? padding.left : padding.top;
            float inner = axis == 0 ? rectTransform.rect.width - padding.horizontal : rectTransform.rect.height - padding.vertical;
            foreach (var c in rectChildren)
            {
                // Force-expand only acts across the main axis here: a controlled child is
                // stretched to the inner width or height. Along the main axis, children keep their
                // preferred or own sizes, and leftover space is not shared out as Unity does.
                // Children always start at the upper left, whatever the alignment.
                float s = !main && control && expand ? inner : ChildSize(c, axis);
                if (control) SetChildAlongAxis(c, axis, pos, s); else SetChildAlongAxis(c, axis, pos);
                if (main) pos += s + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal() { base.CalculateLayoutInputHorizontal(); CalcAlongAxis(0, false); }
        public override void CalculateLayoutInputVertical() { CalcAlongAxis(1, false); }
        public override void SetLayoutHorizontal() { SetChildrenAlongAxis(0, false); }
        public override void SetLayoutVertical() { SetChildrenAlongAxis(1, false); }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal() { base.CalculateLayoutInputHorizontal(); CalcAlongAxis(0, true); }
        public override void CalculateLayoutInputVertical() { CalcAlongAxis(1, true); }
        public override void SetLayoutHorizontal() { SetChildrenAlongAxis(0, true); }
        public override void SetLayoutVertical() { SetChildrenAlongAxis(1, true); }
    }

    // Cells fill rows from the upper left (start corner UpperLeft, start axis Horizontal).
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        [SerializeField] protected Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] protected int m_ConstraintCount = 2;
        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
        public Constraint constraint { get => m_Constraint; set => m_Constraint = value; }
        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Mathf.Max(1, value); }

        int Columns()
        {
            int n = rectChildren.Count;
            if (m_Constraint == Constraint.FixedColumnCount) return m_ConstraintCount;
            if (m_Constraint == Constraint.FixedRowCount) return Mathf.Max(1, Mathf.CeilToInt(n / (float)m_ConstraintCount - 0.001f));
            float w = rectTransform.rect.width - padding.horizontal + m_Spacing.x + 0.001f, step = m_CellSize.x + m_Spacing.x;
            return step > 0 ? Mathf.Max(1, Mathf.FloorToInt(w / step)) : Mathf.Max(1, n);
        }
        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            int min = m_Constraint == Constraint.Flexible ? 1 : Columns();
            int pref = m_Constraint == Constraint.Flexible ? Mathf.CeilToInt(Mathf.Sqrt(rectChildren.Count)) : min;
            SetLayoutInputForAxis(padding.horizontal + (m_CellSize.x + m_Spacing.x) * min - m_Spacing.x,
                padding.horizontal + (m_CellSize.x + m_Spacing.x) * pref - m_Spacing.x, -1, 0);
        }
        public override void CalculateLayoutInputVertical()
        {
            int rows = Mathf.CeilToInt(rectChildren.Count / (float)Columns() - 0.001f);
            float h = padding.vertical + (m_CellSize.y + m_Spacing.y) * rows - m_Spacing.y;
            SetLayoutInputForAxis(h, h, -1, 1);
        }
        public override void SetLayoutHorizontal() { SetCells(0); }
        public override void SetLayoutVertical() { SetCells(1); }
        void SetCells(int axis)
        {
            int cols = Columns();
            for (int i = 0; i < rectChildren.Count; i++)
                if (axis == 0) SetChildAlongAxis(rectChildren[i], 0, padding.left + (m_CellSize.x + m_Spacing.x) * (i % cols), m_CellSize.x);
                else SetChildAlongAxis(rectChildren[i], 1, padding.top + (m_CellSize.y + m_Spacing.y) * (i / cols), m_CellSize.y);
        }
    }

    public class LayoutRebuilder
    {
        // Unity's order: sizes are gathered from the leaves up, then set from the root down,
        // first for widths, then for heights.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            for (int axis = 0; axis < 2; axis++) { Calculate(layoutRoot, axis); Set(layoutRoot, axis); }
        }
        static void Calculate(RectTransform rt, int axis)
        {
            if (!rt.gameObject.activeInHierarchy) return;
            for (int i = 0; i < rt.childCount; i++) if (rt.GetChild(i) is RectTransform c) Calculate(c, axis);
            foreach (var g in rt.GetComponents<LayoutGroup>())
                if (g.IsActive()) { if (axis == 0) g.CalculateLayoutInputHorizontal(); else g.CalculateLayoutInputVertical(); }
        }
        static void Set(RectTransform rt, int axis)
        {
            if (!rt.gameObject.activeInHierarchy) return;
            foreach (var g in rt.GetComponents<LayoutGroup>())
                if (g.IsActive()) { if (axis == 0) g.SetLayoutHorizontal(); else g.SetLayoutVertical(); }
            for (int i = 0; i < rt.childCount; i++) if (rt.GetChild(i) is RectTransform c) Set(c, axis);
        }
    }

    public static class LayoutUtility
    {
        public static float GetPreferredSize(RectTransform rect, int axis) => axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect);
        public static float GetPreferredWidth(RectTransform rect) => Preferred(rect, 0);
        public static float GetPreferredHeight(RectTransform rect) => Preferred(rect, 1);

        // A LayoutElement's value (when set, >= 0) wins; otherwise the largest of the layout
        // group's computed size, the text's and the image's; 0 when nothing gives one.
        static float Preferred(RectTransform rect, int axis)
        {
            if (rect == null) return 0;
            // Unity takes the largest value among the layout elements of the highest priority and
            // never goes below the minimum size. Here the first active LayoutElement with a set
            // value wins, and minimum sizes are never consulted.
            foreach (var le in rect.GetComponents<LayoutElement>())
            {
                float p = axis == 0 ? le.preferredWidth : le.preferredHeight;
                if (le.IsActive() && p >= 0) return p;
            }
            float v = 0;
            foreach (var b in rect.GetComponents<UIBehaviour>())
            {
                if (!b.IsActive()) continue;
                if (b is LayoutGroup g) v = Mathf.Max(v, axis == 0 ? g.preferredWidth : g.preferredHeight);
                else if (b is Text t) v = Mathf.Max(v, axis == 0 ? t.preferredWidth : t.preferredHeight);
                else if (b is Image i) v = Mathf.Max(v, axis == 0 ? i.preferredWidth : i.preferredHeight);
            }
            return v;
        }
    }
}
