/*
 * Runs the asset update check on start and reacts to each progress event. An up-to-date or
 * finished update runs the downloaded Lua scripts and loads the Login scene. A big update shows a
 * popup that opens the download link.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

/// <summary>
/// Needs a StreamingAssetsManager on the same GameObject; m_text and PopupPrefab are set in the
/// Inspector.
/// </summary>
public class Update : MonoBehaviour
{
    public Text              m_text;
    public GameObject        PopupPrefab;

    void Start()
    {
        StreamingAssetsManager mgr = GetComponent<StreamingAssetsManager>();
        mgr.CheckUpdate(OnUpdateEvent);
    }

    void OnUpdateEvent(StreamingAssetsManager.UpdateEventType type, int downloadCount, int totalCount)
    {
        // For example, an event with 3 of 10 items shows its type name followed by ", 3/10".
        string description = string.Format("{0}, {1}/{2}", type.ToString(), downloadCount, totalCount);
        m_text.text         = description;
        Debug.Log(description);

        if (type == StreamingAssetsManager.UpdateEventType.ALREADY_UP_TO_DATE || type == StreamingAssetsManager.UpdateEventType.UPDATE_FINISH)
        {
            DoHotFixScript();
            SceneManager.LoadScene("Login");
        }
        else if (type == StreamingAssetsManager.UpdateEventType.BIG_UPDATE)
        {
            PopupPrefab.SetActive(true);
            PopupPrefab.GetComponent<PopupCtrlUpdate>().ShowPopup("Notice", "The game needs to be updated. Please download the latest version.", "CONFIRM", () =>
            {
                Debug.Log("CONFIRM pressed bigUpdateUrl");
                Application.OpenURL(StreamingAssetsManager.bigUpdateUrl);
            });
        }
    }

    void DoHotFixScript()
    {
        foreach (string luaFile in StreamingAssetsManager.luaList)
        {
            WWW w = StreamingAssetsManager.GetAsset(luaFile);
            // Spins on the main thread until the request finishes, so each script text is complete
            // and the scripts run in luaList order before Login loads.
            while (!w.isDone)
            {
            }
            LuaGlobal.Instance.getLuaEnv().DoString(w.text, "chunk", null);
        }
    }
}
