/*
 * Keeps one GameGlobal object alive across scene loads. A later copy destroys itself in Awake, and
 * the first copy loads the meta tables once and clears the static reference when destroyed.
 */
using UnityEngine;
using XLua;

/* 
 * 游戏全局数据脚本
 * 游戏运行过程中，一直存在的GameObject
 * 用来储存和管理一些全局数据
 */

[Hotfix(HotfixFlag.Stateless)]
public class GameGlobal : MonoBehaviour
{
    private static GameGlobal s_Instance;

    public static GameGlobal Instance
    {
        get { return s_Instance; }
        private set { s_Instance = value; }
    }

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        MetaManager.Instance.Init();
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public static bool EnableCacheWWW = true;
}
