/*
 * Lists the questions of one FAQ category as pooled HelpSecondMenuCtr rows cloned from a hidden
 * template. Init shows this object, rebuilds the list and fills the rows; Hide only deactivates
 * it.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;


public class FaqTitleMgr : MonoBehaviour
{
    [SerializeField]
    private HelpSecondMenuCtr m_grid0;
    private int m_FaqTypeId;

    private List<HelpSecondMenuCtr> m_grid = new List<HelpSecondMenuCtr>();
    private List<FaqContentMeta> m_FaqList = new List<FaqContentMeta>();

    private void Awake()
    {
        m_grid0.gameObject.SetActive(false);
        m_grid.Add(m_grid0);
    }

    public void Init(int FaqTypeId)
    {
        gameObject.SetActive(true);
        m_FaqTypeId = FaqTypeId;

        m_FaqList.Clear();
        // Keeps only entries of the chosen type, sorted by FaqId, so rows appear in id order
        // whatever the table order.
        m_FaqList = FaqContentMeta.GetAll().Where(p => p.FaqTypeId == m_FaqTypeId).OrderBy(p => p.FaqId).ToList();

        int i = 0;
        for (; i < m_FaqList.Count; ++i)
        {
            if (i >= m_grid.Count)
            {
                // Clones go under the template's parent with their scale reset to one; the pool
                // only grows, and surplus rows are hidden below.
                var newGo = Instantiate(m_grid0);
                newGo.transform.SetParent(m_grid0.transform.parent);
                newGo.transform.localScale = Vector3.one;
                m_grid.Add(newGo);
            }

            var gridCtr = m_grid[i];
            gridCtr.gameObject.SetActive(true);
            gridCtr.Init(m_FaqList[i].FaqId);
        }

        for (int j = i; j < m_grid.Count; ++j)
        {
            m_grid[j].gameObject.SetActive(false);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
