/*
 * Fills a scroll list with one BrandGridCtr per furniture brand, ordered by BrandId. The template
 * cell m_grid0 is cloned only when the pool is too small, leftover cells are hidden, and SetTop
 * tweens the list back to its top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class BrandMgr : MonoBehaviour
{
    [SerializeField]
    private BrandGridCtr m_grid0;

    [SerializeField]
    private RectTransform m_gridParent;

    List<BrandGridCtr> m_grid = new List<BrandGridCtr>();
    List<FurnitureBrandMeta> FurnitureBrandMetaList;

    public void Init()
    {
        FurnitureBrandMetaList = FurnitureBrandMeta.GetAll().OrderBy(Current => Current.BrandId).ToList();
        int i = 0;
        // i is kept after the loop so the second loop starts at the first unused cell; with 5
        // brands and 8 pooled cells, cells 5 to 7 are hidden.
        for (; i < FurnitureBrandMetaList.Count; i++)
        {
            if (i >= m_grid.Count)
            {
                BrandGridCtr grid = Instantiate<BrandGridCtr>(m_grid0);
                grid.transform.SetParent(m_gridParent);
                grid.transform.localScale = Vector3.one;
                m_grid.Add(grid);
            }
            var cell = m_grid[i];
            cell.gameObject.SetActive(true);
            cell.SetBrand(FurnitureBrandMetaList[i].BrandId);
        }
        for (int j = i; j < m_grid.Count; j++)
        {
            m_grid[j].gameObject.SetActive(false);
        }
    }

    public void SetTop()
    {
        GetComponent<UnityEngine.UI.ScrollRect>().content.DOLocalMoveY(0f, 1f);
    }
}
