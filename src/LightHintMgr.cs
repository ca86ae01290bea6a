/*
 * Scene-wide access point for light hints. The first instance to wake becomes Instance, and
 * ShowPopup creates a single hint from PopupPrefab under it on first use, then reuses that hint
 * for every later call.
 */
using XLua;
using UnityEngine;

/// <summary>
/// 轻提示管理器
/// </summary>
[Hotfix(HotfixFlag.Stateless)]
public class LightHintMgr : MonoBehaviour {

    /// <summary>
    /// 轻提示管理器单例
    /// </summary>
    static LightHintMgr instance;
    public static LightHintMgr Instance
    {
        get
        {
            return instance;
        }
        private set
        {
            instance = value;
        }
    }

    /// <summary>
    /// 轻提示prefab
    /// </summary>
    public GameObject PopupPrefab;

    /// <summary>
    /// 轻提示控制器
    /// </summary>
    private LightHintCtr LightHintCtr;

    /// <summary>
    /// 显示轻提示，规则：用单例调用
    /// </summary>
    /// <param name="textID">轻提示文本ID</param>
    public void ShowPopup(int textID)
    {
        // A destroyed hint also compares equal to null under Unity's object comparison, so Init
        // creates a new one.
        if (LightHintCtr == null)
        {
            Init();
        }
        LightHintCtr.ShowPopup(textID);
    }

    /// <summary>
    /// 加载轻提示prefab
    /// </summary>
    private void Init()
    {
        GameObject obj = GameObject.Instantiate<GameObject>(PopupPrefab, gameObject.transform);
        LightHintCtr = obj.GetComponent<LightHintCtr>();
    }

    private void Awake()
    {
        // Later instances leave the registered one in place and are not destroyed.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void OnDestroy()
    {
        //About Singleton
        if (Instance == this)
        {
            // Only the registered instance clears it, so destroying a duplicate keeps the
            // singleton.
            Instance = null;
        }
    }

}
