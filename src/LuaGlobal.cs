/*
 * Holds one LuaEnv for the whole game on an object kept across scene loads. A duplicate destroys
 * itself before creating an environment, and the owning instance disposes the environment when
 * destroyed.
 */
using UnityEngine;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class LuaGlobal : MonoBehaviour
{
    private LuaEnv luaEnv;

    public static LuaGlobal Instance;

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        luaEnv = new LuaEnv();

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public LuaEnv getLuaEnv()
    {
        return luaEnv;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
            luaEnv.Dispose();
        }
    }
}
