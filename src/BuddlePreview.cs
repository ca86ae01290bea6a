/*
 * Loads an asset bundle file named by the text field from the m_path folder, puts an instance of
 * the prefab with the same name at m_position, and replaces any earlier preview. Each call starts
 * a new coroutine that first removes the last instance and disposes the last request.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class BuddlePreview : MonoBehaviour
{
    public string m_path;
    public Transform m_position;
    public InputField m_nameInput;

    private WWW m_www;
    private GameObject m_item;

    public void loadBuddle()
    {
        StartCoroutine(loadBuddleCo(m_nameInput.text));
    }

    IEnumerator loadBuddleCo(string name)
    {
        if (m_item != null)
            Destroy(m_item);
        if (m_www != null)
            m_www.Dispose();
        // The file name typed in is both the bundle file name and the asset name looked up inside
        // it.
        m_www = new WWW("file:///" + m_path + "\\" + name);
        yield return m_www;
        // If loading fails, nothing is created and the old preview stays removed.
        if (m_www.isDone && string.IsNullOrEmpty(m_www.error) && m_www.assetBundle != null)
        {
            GameObject go = m_www.assetBundle.LoadAsset<GameObject>(name);
            if (go != null)
            {
                m_item = Instantiate(go);
                m_item.transform.position = m_position.position;
            }
            // Unloaded once the preview is made, so the same bundle loads again next time.
            m_www.assetBundle.Unload(false);
        }
    }
}
