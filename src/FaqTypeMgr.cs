/*
 * Builds the top-level FAQ category list. Each FaqTypeMeta, sorted by FaqTypeId, gets a pooled
 * HelpFirstMenuCtr row that is handed its id and the owning HelpMgr so it can report clicks back.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class FaqTypeMgr : MonoBehaviour
{
    [SerializeField]
    private HelpFirstMenuCtr m_grid0;

    private HelpMgr helpMgr;

    private List<HelpFirstMenuCtr> m_grid = new List<HelpFirstMenuCtr>();
    private List<FaqTypeMeta> m_FaqTypeList = new List<FaqTypeMeta>();

    private void Awake()
    {
        m_grid0.gameObject.SetActive(false);
        m_grid.Add(m_grid0);
    }

    public void Init(HelpMgr helpMgr)
    {
        this.helpMgr = helpMgr;

        m_FaqTypeList.Clear();
        m_FaqTypeList = FaqTypeMeta.GetAll().OrderBy(p => p.FaqTypeId).ToList();

        int i = 0;
        for (; i < m_FaqTypeList.Count; ++i)
        {
            if (i >= m_grid.Count)
            {
                // New rows are cloned from the hidden template m_grid0 when the list outgrows the
                // pool; rows past the list length stay pooled but hidden.
                var newGo = Instantiate(m_grid0);
                newGo.transform.SetParent(m_grid0.transform.parent);
                newGo.transform.localScale = Vector3.one;
                m_grid.Add(newGo);
            }

            var gridCtr = m_grid[i];
            gridCtr.gameObject.SetActive(true);
            gridCtr.SetQuestionInfo(m_FaqTypeList[i].FaqTypeId, this.helpMgr);
        }

        for (int j = i; j < m_grid.Count; ++j)
        {
            m_grid[j].gameObject.SetActive(false);
        }
    }
}
