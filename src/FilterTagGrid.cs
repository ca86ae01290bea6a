/*
 * Shows one removable filter tag. Its label treats the id first as a class and then as a type, and
 * stays empty if neither exists. Removing the tag either goes back to the previous screen, when it
 * is the panel's starting tag, or drops it from the tag list and refreshes the right list at its
 * current id, then plays the close sound.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
public class FilterTagGrid : MonoBehaviour
{
    public Text m_TagName;
    public GameObject m_TextImageNull;
    public GameObject m_CloseImageNull;

    public int m_Id { get; set; }

    public FilterTagList m_FilterList { get; set; }

    public FilterTagRightList m_FilterRightList { get; set; }

    public void SetClassTag(int id)
    {
        m_Id = id;
        FurnitureClassMeta classMeta = FurnitureClassMeta.Get(id);
        // The class lookup comes first, so an id found in both tables shows the class name.
        m_TagName.text = classMeta != null ? TextContentMeta.GetText(classMeta.ClassNameId) : string.Empty;
        if (classMeta == null)
        {
            FurnitureTypeMeta typeMeta = FurnitureTypeMeta.Get(id);
            m_TagName.text = typeMeta != null ? TextContentMeta.GetText(typeMeta.FurnitureTypeNameId) : string.Empty;
        }
    }

    public void SetNullImage(bool isNull)
    {
        m_TextImageNull.SetActive(isNull);
        m_CloseImageNull.SetActive(isNull);
    }

    public void OnClickRemove()
    {
        if (m_FilterList != null)
        {
            // The starting tag cannot be removed alone: removing it leaves the panel through back
            // navigation, and the method returns before the close sound.
            if (m_Id == GetComponentInParent<FilterMgr>().FirstId)
            {
                gameObject.GetComponentInParent<MainUI>().NavigationBack();
                return;
            }
            m_FilterList.RemoveClassTag(m_Id);
            // Assumes m_FilterRightList is set whenever m_FilterList is.
            m_FilterRightList.UpdateFilterList(m_FilterRightList.m_CurrentId);
        }
        MusicManager.Instance.PlayClose();
    }
}
