/*
 * Manages a pool of FurnitureGrid tiles, with the template m_grid0 as entry 0 and clones added as
 * needed. UpdateList fills tiles in order, cloning when the pool runs short and hiding leftovers.
 * The id lookup and count methods scan the pool and stop at the first matching tile, while
 * UpdateSelected updates every tile. Update fits the tiles to the parent ScrollRect and passes the
 * new size to the GridLayoutGroup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix]
public class FurnitureList : MonoBehaviour
{
    public FurnitureGrid m_grid0;
    public List<FurnitureGrid> m_grid = new List<FurnitureGrid>();

    private GridLayoutGroup m_layout;
    private RectTransform m_scroll;    
    
    void Awake()
    {
        // The template stays hidden until UpdateList uses it as the first tile.
        m_grid0.gameObject.SetActive(false);
        m_grid.Add(m_grid0);
        m_layout = GetComponent<GridLayoutGroup>();
        m_scroll = GetComponentInParent<ScrollRect>().transform as RectTransform;
    }

    void OnDisable()
    {        
        if(RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(gameObject);
        }
    }

    void Update()
    {
        float width = m_scroll.rect.width;
        float height = m_scroll.rect.height;

        Vector2 newSize;
        // The layout and other tiles are resized only when the template's size changed, which
        // keeps per-frame work small.
        if (m_grid0.FitScrollViewSize(height, width, out newSize))
        {
            m_layout.cellSize = newSize;
            for (int i = 1; i < m_grid.Count; i++)
            {
                m_grid[i].FitScrollViewSize(height, width, out newSize);
            }
        }
    }

    public void UpdateList(List<FurnitureMeta> furnitures, HouseView view, bool ownList)
    {
        RemoteTextureManager.Instance.CancelTask(gameObject);
        
        int gridCount = 0;
        foreach (FurnitureMeta furniture in furnitures)
        {
            // For a list that is not the owned list, furniture that cannot go in the current slot
            // is skipped. Tiles that are shown are grayed out through m_CanSelect whenever
            // placement fails.
            if (!ownList)
            {
                bool place = view.CanFurniturePlaceIn(view.CurrentSlot, furniture);
                if (!place)
                    continue;
            }
            // 生成
            if (gridCount >= m_grid.Count)
            {
                FurnitureGrid newGrid = GameObject.Instantiate(m_grid0);
                // Scale is reset after reparenting so the clone does not inherit a scale from the
                // reparenting.
                newGrid.transform.SetParent(m_grid0.transform.parent);
                newGrid.transform.localScale = Vector3.one;
                m_grid.Add(newGrid);
            }
            // 显示
            FurnitureGrid grid = m_grid[gridCount];
            gridCount++;
            grid.gameObject.SetActive(true);
            grid.m_view = view;
            // Passing this list's object as owner lets its name decide whether the tile counts as
            // owned.
            grid.SetFurniture(furniture, gameObject);
            grid.m_CanSelect = view.CanFurniturePlaceIn(view.CurrentSlot, furniture);
        }
        for (int i = gridCount; i < m_grid.Count; i++)
            m_grid[i].gameObject.SetActive(false);        
    }

    public void ClearList()
    {
        for (int i = 0; i < m_grid.Count; i++)
            m_grid[i].gameObject.SetActive(false);        
    }

    public void UpdateSelected(int id)
    {
        for (int i = 0; i < m_grid.Count; i++)
        {
            m_grid[i].m_IsSelected = m_grid[i].m_id == id;
            if(m_grid[i].m_id != id)
            {
                m_grid[i].UpdateCount();
            }
            
        }
    }

    public void UpdateFurnitureCount(int id, int count)
    {
        for(int i = 0; i< m_grid.Count; i++)
        {
            if(m_grid[i].m_id == id)
            {
                m_grid[i].m_Count = count;
                return;
            }
        }
    }

    public FurnitureGrid findFurnitureGrid(int id)
    {
        for (int i = 0; i < m_grid.Count; i++)
        {
            if (m_grid[i].m_id == id)
            {
                return m_grid[i];
            }
        }
        return null;
    }

    public bool IsEmpty
    {
        // Tiles are filled from index 0, so an inactive first tile means nothing is shown. An
        // empty pool reports false.
        get { return m_grid.Count > 0 ? !m_grid[0].gameObject.activeSelf : false; }
    }
}
