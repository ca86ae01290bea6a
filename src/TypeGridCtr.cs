/*
 * Displays one furniture-type cell: its localized name and a remotely loaded picture with a
 * loading indicator. A click opens FilterMgr filtered to that type. isTypePicture records whether
 * the picture has arrived, so a download cancelled by OnDisable is requested again in OnEnable.
 */
using UnityEngine;
using UnityEngine.UI;
using XLua;


[Hotfix]
public class TypeGridCtr : MonoBehaviour {

    [SerializeField] private RawImage m_Icon;
    [SerializeField] private Image m_Loading;
    [SerializeField] private Button m_Button;
    [SerializeField] private Text m_TypeName;
    
    private int m_TypeId;
    /// <summary>
    /// Starts true, so OnEnable before SetType requests nothing.
    /// </summary>
    private bool isTypePicture = true;

    private void Awake()
    {
        // Removing listeners first keeps a single GotoShop handler.
        m_Button.onClick.RemoveAllListeners();
        m_Button.onClick.AddListener(GotoShop);
    }

    public void SetType(int typeId)
    {
        isTypePicture = false;
        m_TypeId = typeId;

        m_Loading.gameObject.SetActive(true);
        m_TypeName.text = TextContentMeta.Get(FurnitureTypeMeta.Get(m_TypeId).FurnitureTypeNameId).TextContent;

        // The callback hides the spinner and marks the picture loaded; OnDisable cancels by the
        // same icon GameObject key.
        RemoteTextureManager.Instance.AddFunitureTypePictureTask(m_TypeId, m_Icon.gameObject, delegate (Texture2D tex)
        {
            m_Loading.gameObject.SetActive(false);
            m_Icon.texture = tex;
            isTypePicture = true;
        });
    }

    private void GotoShop()
    {
        FilterMgr filterMgr = this.gameObject.GetComponentInParent<MainUI>().ShowPanel<FilterMgr>();
        filterMgr.SetFurnitureList(m_TypeId, FilterType.TYPE);
        MusicManager.Instance.PlayPress();
    }

    void OnEnable()
    {
        if(isTypePicture == false)
        {
            m_Loading.gameObject.SetActive(true);
            m_TypeName.text = TextContentMeta.Get(FurnitureTypeMeta.Get(m_TypeId).FurnitureTypeNameId).TextContent;

            RemoteTextureManager.Instance.AddFunitureTypePictureTask(m_TypeId, m_Icon.gameObject, delegate (Texture2D tex)
            {
                m_Loading.gameObject.SetActive(false);
                m_Icon.texture = tex;
                isTypePicture = true;
            });
        }
    }

    void OnDisable()
    {
        if (RemoteTextureManager.Instance != null)
        {
            RemoteTextureManager.Instance.CancelTask(m_Icon.gameObject);
        }
    }
}
