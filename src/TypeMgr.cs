/*
 * Fills a grid list with one cell for each furniture type, sorted by its OrderBy value, and can
 * scroll the list back to the top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class TypeMgr : MonoBehaviour
{
    [SerializeField] private TypeGridCtr m_grid0;
    [SerializeField] private RectTransform m_gridParent;

    /// <summary>
    /// Pool of cells made from m_grid0; the pool only grows, so it keeps cells across repeated Init
    /// calls.
    /// </summary>
    private List<TypeGridCtr> m_grid = new List<TypeGridCtr>();

    private List<FurnitureTypeMeta> FurnitureTypeMetaList;

    /// <summary>
    /// Can be called again when the type list changes: existing cells are reused in order, new
    /// clones are made only when there are more types than cells, and cells beyond the type count
    /// are hidden.
    /// </summary>
    public void Init()
    {
        FurnitureTypeMetaList =
            FurnitureTypeMeta.GetAll().OrderBy(Current => Current.OrderBy).ToList();
        int i = 0;
        for (; i < FurnitureTypeMetaList.Count; i++)
        {
            if (i >= m_grid.Count)
            {
                var newGrid = Instantiate(m_grid0);
                newGrid.transform.SetParent(m_gridParent);
                // Reset after reparenting so the clone is not scaled by its new parent.
                newGrid.transform.localScale = Vector3.one;

                m_grid.Add(newGrid);
            }

            var grid = m_grid[i];
            grid.gameObject.SetActive(true);
            grid.SetType(FurnitureTypeMetaList[i].FurnitureTypeId);
        }

        for (int j = i; j < m_grid.Count; j++)
        {
            m_grid[j].gameObject.SetActive(false);
        }
    }

    public void SetTop()
    {
        // Tweens the scroll content's local Y to 0 over one second with DOTween; false keeps the
        // movement unsnapped to whole pixels.
        GetComponent<ScrollRect>().content.DOLocalMoveY(0, 1, false);
    }
}
