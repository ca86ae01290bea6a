/*
 * Keeps a static reference to the first instance that wakes. The first ShowPopup creates the
 * settings popup from settingPrefab as a child, and later calls reuse that SettingCtr. OnDestroy
 * clears the reference only if it points to this instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using XLua;
/// <summary>
/// 设置管理类
/// </summary>
[Hotfix(HotfixFlag.Stateless)]
 public class SettingMgr : MonoBehaviour
{
    public static SettingMgr Instance
    {
        get { return instance; }
        private set { instance = value; }
    }
    private static SettingMgr instance;
    public GameObject settingPrefab;
    private SettingCtr settingCtr;

    public void ShowPopup()
    {
        if(settingCtr==null)
        {
            Init();
        }
        settingCtr.ShowPopup();
    }

    void Init()
    {
        GameObject go = Instantiate(settingPrefab, transform);
        settingCtr = go.GetComponent<SettingCtr>();
    }
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
