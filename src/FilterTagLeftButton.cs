/*
 * One category button in the left column. Its selected state is stored as the select mark's active
 * flag and copied into the button's normal colour, light grey when selected and white otherwise. A
 * click passes the button to its owning list, which sets the selected state on every button.
 */
using UnityEngine;
using UnityEngine.UI;

[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
public class FilterTagLeftButton : MonoBehaviour
{
    /// <summary>
    /// The id given to the right list when this button is selected.
    /// </summary>
    public int m_StartID;
    public GameObject m_SelectMark;

    private Button m_button;

    public FilterTagLeftList m_Leftlist { get; set; }

    public bool m_IsSelected
    {
        get
        {
            return m_SelectMark.activeSelf;
        }
        set
        {
            m_SelectMark.SetActive(value);
            // Looked up lazily because the setter may run before Awake has cached the button.
            if (m_button == null)
            {
                m_button = GetComponent<Button>();
            }
            ColorBlock colors = m_button.colors;
            colors.normalColor = value ? (Color)new Color32(249, 249, 249, 255) : Color.white;
            m_button.colors = colors;
        }
    }

    private void Awake()
    {
        m_button = GetComponent<Button>();
        m_button.onClick.AddListener(OnSelect);
    }

    public void OnSelect()
    {
        // m_Leftlist is assigned by FilterTagLeftList.Start.
        m_Leftlist.Select(this);
        MusicManager.Instance.PlayPress();
    }
}
