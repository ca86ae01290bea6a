/*
 * Shows a furniture list as pooled FilterGridCtr cells, using the template m_grid0 as the first
 * pool entry and cloning it beside itself when more are needed. UpdateList cancels downloads keyed
 * on this GameObject, fills one cell per item and hides the rest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class FilterFurnitureList : MonoBehaviour
{
    public FilterGridCtr m_grid0;

    private List<FilterGridCtr> m_gridList = new List<FilterGridCtr>();

    private void Awake()
    {
        m_grid0.gameObject.SetActive(false);
        m_gridList.Add(m_grid0);
    }

    public void UpdateList(List<FurnitureMeta> furniture, FilterMgr view)
    {
        //取消可能未完成的贴图下载任务
        RemoteTextureManager.Instance.CancelTask(gameObject);

        //显示满足条件的所有推荐家具
        int i = 0;
        for (; i < furniture.Count; i++)
        {
            FurnitureMeta furnitureMeta = furniture[i];
            if (i >= m_gridList.Count)
            {
                FilterGridCtr grid = Instantiate<FilterGridCtr>(m_grid0);
                grid.transform.SetParent(m_grid0.transform.parent);
                grid.transform.localScale = Vector3.one;
                m_gridList.Add(grid);
            }
            FilterGridCtr cell = m_gridList[i];
            cell.gameObject.SetActive(true);
            cell.SetFilterGridInfo(furnitureMeta.FurnitureId);
        }
        //隐藏多余的GridCell
        for (int j = i; j < m_gridList.Count;j++)
        {
            m_gridList[j].gameObject.SetActive(false);
        }
    }

    public bool IsEmpty
    {
        // Awake hides the first cell and UpdateList activates cells from index 0, so the first
        // cell is active only when the last list had at least one item.
        get { return !m_gridList[0].gameObject.activeSelf; }
    }
}
