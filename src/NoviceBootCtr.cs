/*
 * Runs the step-by-step tutorial guides. NoviceBootMgr checks per-guide values stored in
 * PlayerPrefs to decide whether a guide may show, spawns that guide's prefab under rootObj and
 * starts it, and NoviceBootCtr on the prefab walks its StepData list one click at a time. When the
 * Ctr runs past its last step it calls StepDone, which marks the guide finished and clears
 * doingStep. Both classes report progress to the server with "guide_save" requests carrying a
 * character string mirrored in PlayerData.stepString. The Ctr reads
 * NoviceBootMgr.Instance.doingStep, so ShowPopup must set that value before starting the prefab.
 */
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using XLua;

[System.Serializable]
public class StepData
{
    public GameObject backGroundObj;
    public Text titleText;
    public int titleTextIndex;
    public Text contentText;
    public int contentTextIndex;
    public bool haveClickText;
    public Text clickText;
    public int clickTextIndex;
    /// <summary>
    /// When false, only a mouse release inside the test rectangle advances past this step.
    /// </summary>
    public bool canClickEverywhere = true;
    public RectTransform test;
}
public class NoviceBootCtr : MonoBehaviour
{
    public List<StepData> allStetpData;
    /// <summary>
    /// Number of steps already shown, so doStep - 1 is the step on screen.
    /// </summary>
    private int doStep;
    private void OnEnable()
    {
        // Runs during Instantiate, before ShowPopup calls DoNextStep, so counting starts at 0.
        doStep = 0;
    }
    private void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            // The step on screen decides whether a click outside its test rectangle is ignored.
            if (!allStetpData[doStep - 1].canClickEverywhere)
            {
                if (!RectTransformUtility.RectangleContainsScreenPoint(allStetpData[doStep - 1].test, Input.mousePosition))
                {
                    return;
                }
            }
            MusicManager.Instance.PlayPress();
            DoNextStep();
        }
    }
    public void DoNextStep()
    {
        // All steps have been shown: hide the last one, report the guide done to the manager and
        // remove this prefab instance.
        if (doStep == allStetpData.Count)
        {
            allStetpData[doStep - 1].backGroundObj.SetActive(false);
            NoviceBootMgr.Instance.StepDone();
            Destroy(this.gameObject);
        }
        else
        {
            // Hides the previous step; on the first call doStep is 0, so Mathf.Max keeps the index
            // at 0 and step 0 is hidden and then shown by the next line.
            allStetpData[Mathf.Max(0, (doStep - 1))].backGroundObj.SetActive(false);
            allStetpData[doStep].backGroundObj.SetActive(true);
            allStetpData[doStep].titleText.text = TextContentMeta.GetText(allStetpData[doStep].titleTextIndex).Replace("\\n", "\n");
            allStetpData[doStep].contentText.text = TextContentMeta.GetText(allStetpData[doStep].contentTextIndex).Replace("\\n", "\n");
            // A {0} placeholder in the content text becomes the player's user name.
            allStetpData[doStep].contentText.text = string.Format(allStetpData[doStep].contentText.text, PlayerData.Instance.UserName);
            if (allStetpData[doStep].haveClickText)
            {
                allStetpData[doStep].clickText.gameObject.SetActive(true);
                allStetpData[doStep].clickText.text = TextContentMeta.GetText(allStetpData[doStep].clickTextIndex).Replace("\\n", "\n");
            }
            else
            {
                allStetpData[doStep].clickText.gameObject.SetActive(false);
            }
            // Incremented before GetStepForSend, which therefore sees the 1-based number of the
            // step just shown.
            doStep += 1;
            GetStepForSend();
        }
    }
    /// <summary>
    /// Maps the running guide and the step just shown to a checkpoint position in stepString, keyed
    /// as doingStep * 10 + doStep; for example guide index 3 showing its second step gives 32,
    /// which maps to position 16. A position already holding '1' yields 0, so a checkpoint is
    /// reported only while its flag is not yet set.
    /// </summary>
    private void GetStepForSend()
    {
        switch (NoviceBootMgr.Instance.doingStep)
        {
            case 0:
                if (NoviceBootMgr.Instance.doingStep * 10 + doStep == 1)
                {
                    SendPointStep(PlayerData.Instance.stepString[11] == '1' ? 0 : 11);
                }
                else if (NoviceBootMgr.Instance.doingStep * 10 + doStep == 2)
                {
                    SendPointStep(PlayerData.Instance.stepString[12] == '1' ? 0 : 12);
                }
                break;
            case 1:
                if (NoviceBootMgr.Instance.doingStep * 10 + doStep == 11)
                {
                    SendPointStep(PlayerData.Instance.stepString[13] == '1' ? 0 : 13);
                }
                break;
            case 2:
                if (NoviceBootMgr.Instance.doingStep * 10 + doStep == 21)
                {
                    SendPointStep(PlayerData.Instance.stepString[14] == '1' ? 0 : 14);
                }
                break;
            case 3:
                if (NoviceBootMgr.Instance.doingStep * 10 + doStep == 31)
                {
                    SendPointStep(PlayerData.Instance.stepString[15] == '1' ? 0 : 15);
                }
                else if (NoviceBootMgr.Instance.doingStep * 10 + doStep == 32)
                {
                    SendPointStep(PlayerData.Instance.stepString[16] == '1' ? 0 : 16);
                }
                else if (NoviceBootMgr.Instance.doingStep * 10 + doStep == 33)
                {
                    SendPointStep(PlayerData.Instance.stepString[17] == '1' ? 0 : 17);
                }
                break;
            default:
                break;
        }
    }
    private void SendPointStep(int index)
    {
        // Index 0 means nothing to report; otherwise the checkpoint key is sent first, then the
        // flag is set and the whole string is sent with tag 0.
        if (index == 0)
        {
            return;
        }
        SendInfo();
        PlayerData.Instance.stepString[index] = '1';
        GuideInfoReceive data = new GuideInfoReceive();
        data.tag = 0;
        data.msg = new string(PlayerData.Instance.stepString);
        string needSendData = JsonUtility.ToJson(data);
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "guide_save", needSendData, SendInfoBack);
    }
    private void SendInfo()
    {
        GuideInfoReceive data = new GuideInfoReceive();
        // The tag carries the checkpoint key, doingStep * 10 + doStep.
        data.tag = NoviceBootMgr.Instance.doingStep * 10 + doStep;
        data.msg = "9527";
        string needSendData = JsonUtility.ToJson(data);
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "guide_save", needSendData, SendInfoBack);
    }
    private void SendInfoBack(BackBean ReceivetData)
    {

    }
    public void NextStep()
    {
    }
}
/// <summary>
/// Scene-wide entry point for guides, reached through Instance; it holds which guide is running and
/// keeps a value per guide in PlayerPrefs under the keys in PlayerData.stepName.
/// </summary>
[Hotfix]
public class NoviceBootMgr : MonoBehaviour
{
    public bool isDoingGuide;
    /// <summary>
    /// 0-based index of the running guide, -1 when none; NoviceBootCtr reads it to build checkpoint
    /// keys.
    /// </summary>
    public int doingStep;
    public GameObject hintObj;
    public static NoviceBootMgr Instance { get; private set; }
    /// <summary>
    /// 1-based guide numbers passed to ShowPopup.
    /// </summary>
    public static class GuideType
    {
        /// <summary>
        /// Passing 7 to ShowPopup checks Condition(6), so this guide shows only while its value at
        /// stepName[6] is below 2.
        /// </summary>
        public const int CircleOfFriend = 7;
    }
    [SerializeField] List<GameObject> stepObjPre;
    [SerializeField] RectTransform rootObj;
    [SerializeField] GameObject PopWindow;
    public NoviceBootMgr()
    {
        // Starts with no guide running, the same state StepDone restores.
        doingStep = -1;
    }
    private void Awake()
    {
        // The first instance to wake keeps the slot; later ones do not replace it, and OnDestroy
        // clears it only for the owner.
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
    /// <summary>
    /// Takes a 1-based guide number; a value of 2 or more counts as finished, covering both the 2.5
    /// written by StepDone and a count of 2 reached by two increments in ShowPopup.
    /// </summary>
    public bool IsStepFinished(int index)
    {
        index = index - 1;
        return PlayerPrefs.GetFloat(PlayerData.Instance.stepName[index]) >= 2;
    }

    /// <summary>
    /// Takes a 1-based guide number. When Condition allows it, the stored value goes up by 1 while
    /// below 5 and the flags are sent, then the guide prefab is spawned and its first step shown at
    /// once. A guide left unfinished twice reaches 2, and the Condition cases that need a value
    /// below 2 then stop showing it.
    /// </summary>
    public void ShowPopup(int i)
    {
        if (Condition(i - 1))
        {
            i = i - 1;
            doingStep = i;
            if (PlayerPrefs.GetFloat(PlayerData.Instance.stepName[doingStep]) < 5)
            {
                PlayerPrefs.SetFloat(PlayerData.Instance.stepName[doingStep], PlayerPrefs.GetFloat(PlayerData.Instance.stepName[doingStep]) + 1);
                PlayerPrefs.Save();
                SendInfo();
            }
            isDoingGuide = true;
            GameObject go = Instantiate(stepObjPre[i], rootObj);
            // Last sibling draws over the other children of rootObj.
            go.transform.SetAsLastSibling();
            go.GetComponent<NoviceBootCtr>().DoNextStep();
        }
    }

    public void StepDone()
    {
        // 2.5 marks completion; as a fractional value SendInfo reports it as '9', and Condition
        // case 3 relies on it to tell completion of guide index 2 apart from a show count of 2.
        PlayerPrefs.SetFloat(PlayerData.Instance.stepName[doingStep], 2.5f);
        PlayerPrefs.Save();
        doingStep = -1;
        isDoingGuide = false;
        SendInfo();
    }

    /// <summary>
    /// Takes a 0-based index. Indexes 0 and 1 always pass; the others need their own value below 2,
    /// some also need an earlier guide to have reached a value, and index 7 also needs an empty
    /// FBTools login id and player level 3 or more. Any other index returns false.
    /// </summary>
    private bool Condition(int index)
    {
        switch (index)
        {
            case 0:
                return true;
            case 1:
                return true;
            case 2:
                return PlayerPrefs.GetFloat(PlayerData.Instance.stepName[index]) < 2 && PlayerPrefs.GetFloat(PlayerData.Instance.stepName[1]) >= 1;
            case 3:
                return PlayerPrefs.GetFloat(PlayerData.Instance.stepName[index]) < 2 && PlayerPrefs.GetFloat(PlayerData.Instance.stepName[2]) >= 2.5f;
            case 4:
                return PlayerPrefs.GetFloat(PlayerData.Instance.stepName[index]) < 2 && PlayerPrefs.GetFloat(PlayerData.Instance.stepName[2]) >= 2;
            case 5:
                return PlayerPrefs.GetFloat(PlayerData.Instance.stepName[index]) < 2;
            case 6:
                return PlayerPrefs.GetFloat(PlayerData.Instance.stepName[index]) < 2;
            case 7:
                return PlayerPrefs.GetFloat(PlayerData.Instance.stepName[index]) < 2 && string.IsNullOrEmpty(FBTools.Instance.LoginFbId)&& PlayerData.Instance.Level >=3;
            case 8:
                return PlayerPrefs.GetFloat(PlayerData.Instance.stepName[index]) < 2;
        }
        return false;
    }
    public void OpenHint(int textId)
    {
        hintObj.GetComponent<GuidesLigntingHint>().ShowPop(textId);
    }
    /// <summary>
    /// Rebuilds the flag string from PlayerPrefs: whole values give their first digit and
    /// fractional ones '9', so 0 gives '0', 1 gives '1' and 2.5 gives '9'. stepFlags refers to the
    /// same array as PlayerData.Instance.stepString, so positions change in place and those beyond
    /// stepName.Count keep their characters.
    /// </summary>
    private void SendInfo()
    {
        char[] stepFlags;
        stepFlags = PlayerData.Instance.stepString;
        for (int i = 0; i < PlayerData.Instance.stepName.Count; i++)
        {
            float shownCount = PlayerPrefs.GetFloat(PlayerData.Instance.stepName[i]);
            if ((int)shownCount == shownCount)
            {
                stepFlags[i] = shownCount.ToString().ToCharArray()[0];
            }
            else
            {
                stepFlags[i] = '9';
            }
        }
        PlayerData.Instance.stepString = stepFlags;
        GuideInfoReceive data = new GuideInfoReceive();
        data.tag = 0;
        data.msg = new string(stepFlags);
        string needSendData = JsonUtility.ToJson(data);
        NetworkClient.Instance.NetworkRequest(PlayerData.Instance.UserId.ToString(), "guide_save", needSendData, SendInfoBack);
    }
    private void SendInfoBack(BackBean ReceivetData)
    {

    }
    /// <summary>
    /// Shows the reward window with the given amounts through EnterMainMap.Init.
    /// </summary>
    public void PopShow(int cash, int key, int diamond)
    {
        PopWindow.GetComponent<EnterMainMap>().Init(cash, key, diamond);

    }
}
