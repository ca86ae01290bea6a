/*
 * Sets the furniture notice's message from the text table; the record's other fields are not read
 * here.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 家具商城-家具提示
/// </summary>
[XLua.Hotfix]
public class FurniturePop : MonoBehaviour
{
    /// <summary>
    /// 提示文子
    /// </summary>
    [SerializeField]
    private Text InfoText;
    [SerializeField]
    private RectTransform Content;
    [SerializeField]
    private GameObject CellPrefab;

    public void Init(ChangeClass PopData)
    {
        InfoText.text = TextContentMeta.GetText(6022);
    }
}
