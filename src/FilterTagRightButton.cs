/*
 * A toggle button in the right-hand list that shows a class or type name and adds or removes its
 * id in the chip row. Its selected state is the visibility of m_SelectMark, so setting
 * m_IsSelected shows or hides the mark.
 */
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class FilterTagRightButton : MonoBehaviour
{

    public Text m_TagName;

    public FilterTagList m_FilterTagList;

    public GameObject m_SelectMark;

    private int m_id;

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

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnFilterSelect);
    }

    /// <summary>
    /// A missing meta leaves the label empty but still stores the id.
    /// </summary>
    public void SetClassTag(int id)
    {
        m_Id = id;
        var meta = FurnitureClassMeta.Get(id);
        m_TagName.text = meta != null ? TextContentMeta.GetText(meta.ClassNameId) : string.Empty;
    }

    public void SetTypeTag(int id)
    {
        m_Id = id;
        var meta = FurnitureTypeMeta.Get(id);
        m_TagName.text = meta != null ? TextContentMeta.GetText(meta.FurnitureTypeNameId) : string.Empty;
    }

    /// <summary>
    /// Tapping the selected button whose id is the FilterMgr's FirstId navigates back instead of
    /// deselecting, and returns before the press sound. Otherwise the mark flips first, then the
    /// chip row is updated.
    /// </summary>
    public void OnFilterSelect()
    {
        if (m_IsSelected)
        {
            if (m_Id == GetComponentInParent<FilterMgr>().FirstId)
            {
                gameObject.GetComponentInParent<MainUI>().NavigationBack();
                return;
            }
            else
            {
                m_IsSelected = false;
                m_FilterTagList.RemoveClassTag(m_Id);
            }
        }
        else
        {
            m_IsSelected = true;
            m_FilterTagList.AddClassTag(m_Id);
        }
        MusicManager.Instance.PlayPress();
    }
}
