/*
 * Shows a remotely loaded picture, with a loading indicator visible until the texture arrives. The
 * request is keyed by the picture's GameObject, so OnDisable can cancel it and OnEnable can ask
 * again for the stored name.
 */
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class NewFunctionCtr : MonoBehaviour {
    [SerializeField]
    private RawImage m_Picture;
    [SerializeField]
    private GameObject m_Loading;

    private string m_PicName;

    public void Init(string picName)
    {
        m_PicName = picName;
        m_Loading.SetActive(true);
        m_Picture.gameObject.SetActive(false);
        // The callback hides the loader, shows the picture and assigns the texture.
        RemoteTextureManager.Instance.AddNewFunctionPicture(picName, m_Picture.gameObject, (Tex) =>
          {
              m_Loading.SetActive(false);
              m_Picture.gameObject.SetActive(true);
              m_Picture.texture = Tex;
          });
    }

    void OnEnable()
    {
        // Nothing is requested before Init has stored a name.
        if(!string.IsNullOrEmpty(m_PicName))
        {
            m_Loading.SetActive(true);
            m_Picture.gameObject.SetActive(false);
            RemoteTextureManager.Instance.AddNewFunctionPicture(m_PicName, m_Picture.gameObject, (Tex) =>
            {
                m_Loading.SetActive(false);
                m_Picture.gameObject.SetActive(true);
                m_Picture.texture = Tex;
            });
        }
       
    }
    void OnDisable()
    {
        // The cancel is skipped when the manager instance is null.
        if(RemoteTextureManager.Instance !=null)
        RemoteTextureManager.Instance.CancelTask(m_Picture.gameObject); 
    }
}
