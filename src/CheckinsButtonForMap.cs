using UnityEngine;
using UnityEngine.UI;
using XLua;

/// <summary>
/// 主界面上签到系统按钮脚本
/// </summary>
[Hotfix(HotfixFlag.Stateless)]
public class CheckinsButtonForMap : MonoBehaviour
{
    static CheckinsButtonForMap instance;
    /// <summary>
    /// 签到系统按钮单例
    /// </summary>
    public static CheckinsButtonForMap Instance
    {
        get { return instance; }
        private set { instance = value; }
    }

    [SerializeField]
    ///<summary>
    ///红点提示
    /// </summary>
    public GameObject redPoint;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// 激活之后，加载显示签到系统的红点
    /// </summary>
    private void OnEnable()
    {
        // Signs is indexed by day of month minus one, so day 1 reads index 0. The red point shows
        // while today's entry is 0.
        redPoint.SetActive(PlayerData.Instance.Signs[NetworkClient.Instance.SystemTime.Day - 1] == 0);
        // Removed first, as each enable adds it again.
        gameObject.GetComponent<Button>().onClick.RemoveListener(OpenCheckIns);
        gameObject.GetComponent<Button>().onClick.AddListener(OpenCheckIns);
    }

    /// <summary>
    /// 打开签到系统界面
    /// </summary>
    private void OpenCheckIns()
    {
        gameObject.GetComponentInParent<MainUI>().ShowPopupPanel<CheckinsSystem>();
    }
}
