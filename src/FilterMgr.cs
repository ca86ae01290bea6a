/*
 * Runs the furniture filter panel. The tag list holds the chosen class and type tags and supplies
 * the matching metadata; UpdateFurnitureList passes it to the furniture list and shows the
 * not-found message when the result is empty. SetFurnitureList clears the tags, keeps one starting
 * id as FirstId and hides the brand or type button that matches the filter kind. Of the
 * IPanelUIBase methods, only SkipShow does anything.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
public class FilterMgr : MonoBehaviour, IPanelUIBase
{
    [SerializeField]
    private RectTransform m_ContentRT;
    [SerializeField]
    public FilterFurnitureList filterFurnitureList;
    [SerializeField]
    private FilterTagList m_FilterTagList;
    [SerializeField]
    private GameObject m_Brand;
    [SerializeField]
    private GameObject m_Type;
    [SerializeField]
    private GameObject m_filterFurnitureNotFound;

    private List<FurnitureMeta> FurnitureMetaList = new List<FurnitureMeta>();
    private List<GameObject> FilterList = new List<GameObject>();

    /// <summary>
    /// The tag the panel was opened with; FilterTagGrid checks it so that removing this tag goes
    /// back instead of narrowing the filter.
    /// </summary>
    public int FirstId;

    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        // Gives the tag list its link back to this panel during Awake, before anything else uses
        // it.
        m_FilterTagList.m_view = this;
    }

    public void UpdateFurnitureList()
    {
        filterFurnitureList.UpdateList(m_FilterTagList.GetFurnitureMeta(), this);
        if (filterFurnitureList.IsEmpty)
        {
            m_filterFurnitureNotFound.SetActive(true);
        }
        else
        {
            m_filterFurnitureNotFound.SetActive(false);
        }
    }

    public void SetFurnitureList(int id, FilterType type = FilterType.NONE)
    {
        m_FilterTagList.ClearClassTag(true);
        // NONE keeps both buttons visible, BRAND hides the brand button and TYPE hides the type
        // button.
        m_Brand.SetActive(type != FilterType.BRAND);
        m_Type.SetActive(type != FilterType.TYPE);
        FirstId = id;
        m_FilterTagList.AddClassTag(id);
    }

    public void SkipShow()
    {
        // Moves the content to local y 0 over 0.1 seconds, returning the list to the top when the
        // panel is shown.
        m_ContentRT.DOLocalMoveY(0f, 0.1f, false);
    }

    public void SkipHide()
    {
    }

    public void BackShow()
    {
    }

    public void BackHide()
    {
    }
}
