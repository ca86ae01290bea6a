using UnityEngine;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class CheckinsMgr : MonoBehaviour {

    static CheckinsMgr instance;
	/// <summary>
    /// 签到系统单例
    /// </summary>
	public static CheckinsMgr Instance
	{
		get { return instance; }
		private set { instance = value; }
	}
    /// <summary>
    /// 签到系统预制物
    /// </summary>
	public GameObject checkinsPrefab;
	private CheckinsSystem checkinsCtrl;
	/// <summary>
	/// The panel is created once, as a child of this object, and reused on later calls.
	/// </summary>
	public void ShowPopup()//先打开再调用（开启协程），才能实现协程的效果
	{
		if (checkinsCtrl == null)
			Init ();
		checkinsCtrl.gameObject.SetActive (true);
	}
    /// <summary>
    /// 实例化一个签到系统预制物
    /// </summary>
	void Init ()
	{
		GameObject checkins = Instantiate (checkinsPrefab,transform);
		checkinsCtrl = checkins.GetComponent<CheckinsSystem>();
	}

	// Awake is called when the script instance is being loaded.
	void Awake ()
	{
		if (Instance == null){
			Instance = this;
		}
	}

    private void OnDestroy()
    {
        // Cleared only by the registered instance, so a destroyed duplicate leaves the registered
        // instance in place.
        if (Instance == this)
            Instance = null;
    }
}
