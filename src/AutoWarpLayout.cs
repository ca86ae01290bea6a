/*
 * Lays child elements out left to right, wrapping to a new row when the next child's preferred
 * width would run past the right padding edge. Unity's layout system calls the horizontal methods
 * before the vertical ones, so the vertical passes can read the width the parent has already set.
 * Both vertical methods and SetLayoutHorizontal repeat the same wrap rule, so the height reported
 * for the group matches where the children are finally placed.
 */
using UnityEngine;
using UnityEngine.UI;

[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
public class AutoWarpLayout : LayoutGroup
{
    public float m_SpaceHorizontal;
    public float m_SpaceVertical;

    /// <summary>
    /// Reports the widest child plus horizontal padding as both minimum and preferred width, with
    /// flexible width 1, so the group is at least one child wide and may stretch.
    /// </summary>
    public override void CalculateLayoutInputHorizontal()
    {
        base.CalculateLayoutInputHorizontal();
        float max = 0;
        for (int i = 0; i < rectChildren.Count; i++)
        {
            RectTransform child = rectChildren[i];
            float width = LayoutUtility.GetPreferredSize(child, 0);
            max = Mathf.Max(max, width);
        }

        max += padding.horizontal;
        SetLayoutInputForAxis(max, max, 1, 0);
    }

    public override void CalculateLayoutInputVertical()
    {
        // Uses the actual width set by the horizontal pass. Example: width 300, padding 10 each
        // side gives 290; with 100-wide children and 10 spacing, x runs 10 then 120, and the third
        // child (230 + 100 > 290) wraps.
        float rowLimit = rectTransform.rect.width - padding.right;
        float totalWidth = padding.left;
        float totaly = padding.top;
        float rowMaxHeight = 0;
        for (int i = 0; i < rectChildren.Count; i++)
        {
            RectTransform child = rectChildren[i];
            float width = LayoutUtility.GetPreferredSize(child, 0);
            float height = LayoutUtility.GetPreferredSize(child, 1);
            // When padding.left is zero, the first child of a row never wraps, even if it is wider
            // than the row.
            if (totalWidth > 0 && totalWidth + width > rowLimit)
            {
                totalWidth = padding.left;
                totaly += rowMaxHeight + m_SpaceVertical;
                rowMaxHeight = 0;
            }

            rowMaxHeight = Mathf.Max(rowMaxHeight, height);
            totalWidth += width + m_SpaceHorizontal;
        }

        // Example: three 50-high children, two per row, padding top and bottom 10, vertical
        // spacing 5: rows start at y 10 and 65, so the height is 65 + 50 + 10 = 125.
        var max = totaly + rowMaxHeight + padding.bottom;
        SetLayoutInputForAxis(max, max, 0, 1);
    }

    public override void SetLayoutHorizontal()
    {
        float rowLimit = rectTransform.rect.width - padding.right;
        float totalWidth = padding.left;
        for (int i = 0; i < rectChildren.Count; i++)
        {
            RectTransform child = rectChildren[i];
            float width = LayoutUtility.GetPreferredSize(child, 0);
            if (totalWidth > 0 && totalWidth + width > rowLimit)
            {
                totalWidth = padding.left;
            }
            // Only the x position and width are set here; SetLayoutVertical later places the same
            // child in its row.
            SetChildAlongAxis(child,0,totalWidth,width);
            totalWidth += width + m_SpaceHorizontal;                
        }
    }

    public override void SetLayoutVertical()
    {
        float rowLimit = rectTransform.rect.width - padding.right;
        float totalWidth = padding.left;
        float totaly = padding.top;
        float rowMaxHeight = 0;
        for (int i = 0; i < rectChildren.Count; i++)
        {
            RectTransform child = rectChildren[i];
            float width = LayoutUtility.GetPreferredSize(child, 0);
            float height = LayoutUtility.GetPreferredSize(child, 1);
            if (totalWidth > 0 && totalWidth + width > rowLimit)
            {
                totalWidth = padding.left;
                totaly += rowMaxHeight + m_SpaceVertical;
                rowMaxHeight = 0;
            }

            rowMaxHeight = Mathf.Max(rowMaxHeight, height);
            // Every child in a row gets the same top offset, so shorter children align to the top
            // of the row.
            SetChildAlongAxis(child, 1, totaly, height);
            totalWidth += width + m_SpaceHorizontal;
        }
    }
}
