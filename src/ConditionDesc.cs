/*
 * Shows a requirement as either an unfinished or a finished panel, each with a row of furniture
 * tag labels and a closing "(count/needCount)" label. Awake hides the template tags and seeds one
 * pool per panel. UpdateCondition picks the pool from count versus needCount, reuses or clones
 * entries to match tagList, hides leftovers, and moves the end labels last so they follow the
 * tags. Awake must run before UpdateCondition so the pools already hold their templates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class ConditionDesc : MonoBehaviour
{
    public GameObject m_Unfinish;
    public GameObject m_TagUnfinish0;
    public GameObject m_TagUnfinishEnd;
    public GameObject m_Finish;
    public GameObject m_TagFinish0;
    public GameObject m_TagFinish1;
    public GameObject m_TagFinishEnd;

    /// <summary>
    /// Separate pools per style: m_unfinishTagList starts with one template and m_finishTagList
    /// with two.
    /// </summary>
    private List<GameObject> m_unfinishTagList = new List<GameObject>();
    private List<GameObject> m_finishTagList = new List<GameObject>();

    void Awake()
    {
        m_TagUnfinish0.SetActive(false);
        m_unfinishTagList.Add(m_TagUnfinish0);
        m_TagFinish0.SetActive(false);
        m_TagFinish1.SetActive(false);
        m_finishTagList.Add(m_TagFinish0);
        m_finishTagList.Add(m_TagFinish1);
    }

    public void UpdateCondition(int[] tagList, int count, int needCount)
    {
        if (count < needCount)
        {
            m_Unfinish.SetActive(true);
            m_Finish.SetActive(false);
            m_TagUnfinishEnd.GetComponentInChildren<Text>().text = string.Format("({0}/{1})", count, needCount);
        }
        else
        {
            m_Unfinish.SetActive(false);
            m_Finish.SetActive(true);
            m_TagFinishEnd.GetComponentInChildren<Text>().text = string.Format("({0}/{1})", count, needCount);
        }

        // Both choices hinge on the same test. With count 2 and needCount 3, the unfinished pool
        // and its template are used; with 3 and 3, the finished pool is used, and its clones copy
        // m_TagFinish1.
        var itemList = count < needCount ? m_unfinishTagList : m_finishTagList;
        var tag = count < needCount ? m_TagUnfinish0 : m_TagFinish1;

        int i = 0;
        for (int j = 0; j < tagList.Length; ++j)
        {
            GameObject item;
            if (j < itemList.Count)
            {
                item = itemList[j];
            }
            else
            {
                item = Instantiate(tag, tag.transform.parent);
                item.transform.localScale = Vector3.one;
                itemList.Add(item);
            }
            item.SetActive(true);

            // Ids below 600 resolve through FurnitureClassMeta and all others through
            // FurnitureTypeMeta; a missing entry leaves the label text as it was.
            if (tagList[j] < 600)
            {
                FurnitureClassMeta classMeta = FurnitureClassMeta.Get(tagList[j]);
                if (classMeta != null)
                {
                    item.GetComponentInChildren<Text>().text = TextContentMeta.GetText(classMeta.ClassNameId);
                }
            }
            else
            {
                FurnitureTypeMeta typeMeta = FurnitureTypeMeta.Get(tagList[j]);
                if (typeMeta != null)
                {
                    item.GetComponentInChildren<Text>().text = TextContentMeta.GetText(typeMeta.FurnitureTypeNameId);
                }
            }

            i++;
        }

        // i ends equal to tagList.Length, so entries left over from an earlier, longer list are
        // hidden rather than destroyed.
        for (int j = i; j < itemList.Count; ++j)
        {
            itemList[j].SetActive(false);
        }

        m_TagUnfinishEnd.transform.SetAsLastSibling();
        m_TagFinishEnd.transform.SetAsLastSibling();
    }
}
