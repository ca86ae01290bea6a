/*
 * Shows one removable tag chip that names either a furniture type or a furniture class. It
 * remembers which id and which kind it holds, so that its remove button can update the owning tag
 * list and the right-hand item list.
 */
#pragma warning disable 109
using UnityEngine;
using UnityEngine.UI;
using XLua;
[Hotfix]
public class TagGrid : MonoBehaviour
{

    public Text m_TagName;
    public GameObject m_TextImageNull;
    public GameObject m_CloseImageNull;
    public bool m_IsFurnitureTypeTag { get; set; }
    public int m_Id { get; set; }
    public TagList m_List { get; set; }
    public TagRightList m_RightList { get; set; }

    //设置功能类型的Tag
    public void SetTypeTag(int id)
    {
        m_IsFurnitureTypeTag = true;
        m_Id = id;
        FurnitureTypeMeta meta = FurnitureTypeMeta.Get(id);
        // If the type id has no table entry, the label is left empty, and the class setter below
        // does the same.
        m_TagName.text = meta != null ? TextContentMeta.GetText(meta.FurnitureTypeNameId) : string.Empty;
    }

    //设置类别的Tag
    public void SetClassTag(int id)
    {
        m_IsFurnitureTypeTag = false;
        m_Id = id;
        FurnitureClassMeta meta = FurnitureClassMeta.Get(id);
        m_TagName.text = meta != null ? TextContentMeta.GetText(meta.ClassNameId) : string.Empty;
    }

    public void SetNullImage(bool isNull)
    {
        // Both placeholder objects are always shown or hidden together.
        m_TextImageNull.SetActive(isNull);
        m_CloseImageNull.SetActive(isNull);
    }

    //删除某个Tag
    public void OnClickRemove()
    {
        MusicManager.Instance.PlayClose();
        // 功能类型的Tag只能有一个，所以直接删除,程序类型的Tag根据点击的右边物品清单来删除
        if (m_List != null)
        {
            // Without an owning list the click only plays the sound. A type tag is removed
            // directly, while a class tag is removed by its id and the right list is then rebuilt
            // for the item it currently shows.
            if (m_IsFurnitureTypeTag)
            {
                m_List.RemoveTypeTag();
            }
            else
            {
                m_List.RemoveClassTag(m_Id);
                m_RightList.UpdateList(m_RightList.m_CurrentId);
            }
        }
    }
}
