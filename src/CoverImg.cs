/*
 * Shows the login cover picture chosen by the saved CoverNumber preference (default 1) on this
 * object's RawImage. After one end-of-frame wait it either uses the built-in FirstImage for number
 * 1 or loads the cached jpg from the persistent data folder. It then publishes the texture it
 * shows through CatchPicture.CoverPic for the cover main page.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;

public class CoverImg : MonoBehaviour
{
    readonly string CoverHead = "cover_";
    RawImage CoverImage;
    int CoverNumber;
    public Texture2D FirstImage;

    void Awake()
    {
        //获取切换封面索引
        CoverNumber = PlayerPrefs.GetInt("CoverNumber", 1);
        CoverImage = GetComponent<RawImage>();
        StartCoroutine(ChangeCover(CoverNumber));
    }

    IEnumerator ChangeCover(int CoverNumber)
    {
        yield return new WaitForEndOfFrame();
        //读取封面图片
        string CoverName = string.Format("{0}{1:D2}", CoverHead, CoverNumber);

        // The current texture is recorded first, so CoverPic is set even when the cached file is
        // missing or yields no texture.
        CatchPicture.CoverPic = CoverImage.texture;
        if (CoverNumber == 1 && CoverImage != null)
        {
            CoverImage.texture = FirstImage;
        }
        else
        {
            // Same folder and name that CoverMgr saves the downloaded cover under.
            string CoverPath = Application.persistentDataPath + "/" + ResourceURL.Instance.LoginUiPicCache + CoverName + ".jpg";
            if (File.Exists(CoverPath))
            {
                WWW NewCoverWWW = new WWW("file://" + CoverPath);
                // Even a local file loads over frames: the texture is read once the load is done.
                yield return NewCoverWWW;
                if (NewCoverWWW.texture != null)
                {
                    CoverImage.texture = NewCoverWWW.texture;
                    CatchPicture.CoverPic = CoverImage.texture;
                }
                NewCoverWWW.Dispose();
            }
        }

    }
}
