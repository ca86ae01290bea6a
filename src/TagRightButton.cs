using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One class tag entry in the right-hand selector; clicking toggles it in the tag bar.
/// </summary>
[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
public class TagRightButton : MonoBehaviour
{

    public Text m_TagName;

    private int m_id = 0;
    public int m_Id
    {
        get
        {
            return m_id;
        }
        set
        {
            m_id = value;
        }
    }

    public TagList m_TagList;

    public GameObject m_SelectMark;


    /// <summary>
    /// Selection state lives in the mark's active flag, so hiding the mark also clears the
    /// selection.
    /// </summary>
    public bool m_IsSelected
    {
        get
        {
            return m_SelectMark.activeSelf;
        }
        set
        {
            m_SelectMark.SetActive(value);
        }
    }

    // Use this for initialization
    void Start ()
    {
        GetComponent<Button>().onClick.AddListener(OnSelect);
    }

    public void SetClassTag(int id)
    {
        m_Id = id;
        FurnitureClassMeta meta = FurnitureClassMeta.Get(id);
        // Unknown ids show an empty name instead of failing.
        m_TagName.text = (meta != null ? TextContentMeta.GetText(meta.ClassNameId) : String.Empty);
    }

    public void OnSelect()
    {
        MusicManager.Instance.PlayPress();


        // The mark is flipped before the tag list is updated, so the two must be kept in step by
        // TagRightList.UpdateList after a clear.
        if (m_IsSelected)
        {
            m_IsSelected = false;
            m_TagList.RemoveClassTag(m_Id);
        }
        else
        {
            m_IsSelected = true;
            m_TagList.AddClassTag(m_Id);
        }

    }
}
