/*
 * Settings popup showing the user id, the Facebook bind state, the total size of the local image
 * caches, and music and sound toggles. ShowPopup refreshes every part from PlayerData, FBTools and
 * PlayerPrefs. The buttons open confirm popups whose callbacks sign out, bind Facebook or delete
 * the cache folders. Music and sound presses also append 1 or 0 to debugCode, and when those
 * presses match code, a debug flag is saved to PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Facebook.Unity;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class SettingCtr : MonoBehaviour
{
    public Text personID;
    public Text FBText;
    public Text cacheText;
    public Text musicStateText;
    public Text soundStateText;
    public GameObject FBgameObj;
    public GameObject NoFBgameObj;
    public GameObject musicOpenButton;
    public GameObject musicCloseButton;
    public GameObject soundOpenButton;
    public GameObject soundCloseButton;
    public GameObject musicOpenObj;
    public GameObject musicCloseObj;
    public GameObject soundOpenObj;
    public GameObject soundCloseObj;

    /// <summary>
    /// 音乐状态
    /// </summary>
    int musiceState;
    /// <summary>
    /// 声音状态
    /// </summary>
    int soundState;
    /// <summary>
    /// Cache folders relative to Application.persistentDataPath, summed for the size display and
    /// deleted whole by DeleteFile; the last entry is a literal folder name rather than a
    /// ResourceURL value.
    /// </summary>
    List<string> pathList = new List<string>()
    {
        ResourceURL.Instance.FurniturePictureCache,
        ResourceURL.Instance.MissionBackCache,
        ResourceURL.Instance.WorksPictureCache,
        ResourceURL.Instance.SystemCorclePicCache,
        ResourceURL.Instance.FurnitureTypePictureCache,
        ResourceURL.Instance.FurnitureBrandPictureCache,
        ResourceURL.Instance.FurnitureBrandLogoCache,
        ResourceURL.Instance.NewFunctionPicCache,
        "FurnitureCache/"
    };

    List<int> debugCode = new List<int>();
    /// <summary>
    /// The press sequence that sets the debug flag: 1 is a music press and 0 a sound press, so the
    /// order is music, music, sound, sound, music, music.
    /// </summary>
    int[] code = new int[] { 1, 1, 0, 0, 1, 1 };

    private void Start()
    {
        ShowPopup();
        debugCode.Clear();
    }

    public void ShowPopup()
    {
        // Moves the popup to the end of its parent's children so it draws above its siblings.
        GetComponent<RectTransform>().SetAsLastSibling();
        personID.text = PlayerData.Instance.UserId.ToString();
        // Shows the bound or unbound Facebook section depending on whether a login id is present.
        FBgameObj.SetActive(!string.IsNullOrEmpty(FBTools.Instance.LoginFbId));
        NoFBgameObj.SetActive(string.IsNullOrEmpty(FBTools.Instance.LoginFbId));
        if (!string.IsNullOrEmpty(FBTools.Instance.LoginFbId))
        {
            FBText.text = PlayerData.Instance.UserName;
        }
        
        GetAllCacheSize();

        // 0 means on and 1 means off for both settings, matching the open and close objects;
        // PlayerPrefs.GetInt returns 0 for a missing key, so both start on.
        musiceState = PlayerPrefs.GetInt("musiceState");
        soundState = PlayerPrefs.GetInt("soundState");
        musicSetData();
        soundSeteData();
    }

    public void FBButton()
    {
        PopupMgr.Instance.ShowPopup(6001, 6088, 5006, 5037, null, SignOut);
    }

    void SignOut()
    {
        FBTools.Instance.FacebookLogout();
        // Session data and the Facebook id are reset before the Login scene loads.
        NetworkClient.Instance.Session = " ";
        NetworkClient.Instance.SessionTag = 0;
        FBTools.Instance.LoginFbId = null;
        SceneManager.LoadScene("Login");
    }

    public void NoFBButton()
    {
        PopupMgr.Instance.ShowPopup(6001, 6094, 5006, 5038, null, () =>
        {
            FBTools.Instance.FacebookBind();
            ClosePopup();
        });
    }

    public void cacheButton()
    {
        PopupMgr.Instance.ShowPopup(6001, 6098, 5006, 5039, null, DeleteFile);
    }
    void CacheButtonAction()
    {
        float cacheMemory = 0;
        foreach (string item in pathList)
        {
            cacheMemory += GetPictrueSize(Application.persistentDataPath + "/" + item);
        }
        cacheText.text = (cacheMemory / 1024 / 1024).ToString("f2");
    }

    float GetPictrueSize(string path)
    {
        float folderSize = 0;
        if (Directory.Exists(path))
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(path);
            foreach (FileInfo fileInfo in directoryInfo.GetFiles())
            {
                folderSize += fileInfo.Length;
            }
        }
        return folderSize;
    }

    void GetAllCacheSize()
    {
        float cacheMemory = 0;
        foreach (string item in pathList)
        {
           string path= Application.persistentDataPath + "/" + item;
            // A missing folder adds nothing, and only files directly inside each folder are
            // counted, not subfolders.
            if (Directory.Exists(path))
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(path);
                foreach (FileInfo fileInfo in directoryInfo.GetFiles())
                {
                    cacheMemory += fileInfo.Length;
                }
            }
        }
        // Converts bytes to megabytes with two decimals, so 3,145,728 bytes shows as 3.00.
        cacheText.text = (cacheMemory / 1024 / 1024).ToString("f2");
    }

    void DeleteFile()
    {
        foreach (string item in pathList)
        {
            string path = Application.persistentDataPath + "/" + item;
            if (Directory.Exists(path))
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(path);
                // Each folder is deleted recursively, then the size is recomputed so the label
                // updates.
                directoryInfo.Delete(true);
            }
        }      
        GetAllCacheSize();
    }

    public void musicButton()
    {
        // Toggles between 0 and 1; passing true makes musicSetData also start or stop the menu
        // clip.
        musiceState = (musiceState == 0 ? 1 : 0);
        musicSetData(true);
        PlayerPrefs.SetInt("musiceState", musiceState);
        debugCode.Add(1);
        checkCode();
    }
    void musicSetData(bool play = false)
    {
        musicOpenButton.SetActive(musiceState == 0);
        musicCloseButton.SetActive(musiceState == 1);
        musicStateText.text = ((musiceState == 0) ? TextContentMeta.GetText(6099).Replace("\\n", "\n") : TextContentMeta.GetText(6134).Replace("\\n", "\n"));
        musicOpenObj.SetActive(musiceState == 0);
        musicCloseObj.SetActive(musiceState == 1);
        if (play)
        {
            foreach (AudioSource item in MusicManager.Instance.GetComponents<AudioSource>())
            {
                // Only AudioSources on MusicManager that hold the menu clip are played or stopped.
                if (item.clip == MusicManager.Instance.menu)
                {
                    if (musiceState == 0)
                    {
                        item.Play();
                    }
                    else
                    {
                        item.Stop();
                    }
                }
            }
        }
    }

    public void soundButton()
    {
        soundState = (soundState == 0 ? 1 : 0);
        soundSeteData();
        PlayerPrefs.SetInt("soundState", soundState);
        PlayerPrefs.Save();
        debugCode.Add(0);
        checkCode();
    }
    void soundSeteData()
    {
        soundOpenButton.SetActive(soundState == 0);
        soundCloseButton.SetActive(!(soundState == 0));
        soundOpenObj.SetActive(soundState == 0);
        soundCloseObj.SetActive(!(soundState == 0));

        soundStateText.text = ((soundState == 0) ? TextContentMeta.GetText(6135).Replace("\\n", "\n") : TextContentMeta.GetText(6136).Replace("\\n", "\n"));
    }

    void checkCode()
    {
        // debugCode is never trimmed, so only the first code.Length presses since Start are
        // compared, and later presses repeat the check on those same entries.
        if(debugCode.Count >= code.Length)
        {
            bool isMatch = true;
            for (int i = 0; i < code.Length; i++)
            {
                if (code[i] != debugCode[i])
                {
                    isMatch = false;
                    break;
                }
            }
            if(isMatch)
            {
                PlayerPrefs.SetInt("DesignHomeDebug", 1);
                PlayerPrefs.Save();
                PopupMgr.Instance.ShowPopup(1006, 1006, 1006, null);
            }
        }
    }
    public void ClosePopup()
    {
        MusicManager.Instance.PlayClose();
        gameObject.GetComponentInParent<MainUI>().HidePopupPanel(gameObject);
    }

    public void ToFAQ()
    {
        gameObject.GetComponentInParent<MainUI>().ShowPopupPanel<ContactUsMgr>();
        // The contact panel is opened before this popup hides itself.
        ClosePopup();
    }
}
