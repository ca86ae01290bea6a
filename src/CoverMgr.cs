/*
 * Prepares the cover for the next launch. It reads CoverNumber and computes the next index modulo
 * 10. For index 1 it just stores the number, because CoverImg shows the built-in picture for 1.
 * For any other index it fetches cover_NN.jpg through WWWFileCache from the local cache path or
 * the CDN URL, saves it locally, and only then advances CoverNumber, so the stored number points
 * at a saved picture.
 */
using UnityEngine;
using System.Collections;
using XLua;
using UnityEngine.UI;

[Hotfix(HotfixFlag.Stateless)]
public class CoverMgr : MonoBehaviour
{
    readonly string CoverHead = "cover_";
    int CoverNumber;

    void Awake()
    {
        //获取切换封面索引
        CoverNumber = PlayerPrefs.GetInt("CoverNumber", 1);
        //让图片加载在最后，然后不影响已加载的背景
        StartCoroutine(ChangeCover((CoverNumber + 1) % 10));
    }

    IEnumerator ChangeCover(int NextCoverNumber)
    {
        string CoverName = string.Format("{0}{1:D2}", CoverHead, NextCoverNumber);

        if (NextCoverNumber == 1)
        {
            //使用protected的人物图片初始为1时不能切换
            PlayerPrefs.SetInt("CoverNumber", NextCoverNumber);
        }
        else
        {
            string ClientPath = ResourceURL.Instance.LoginUiPicCache + CoverName + ".jpg";
            string CdnPath = ResourceURL.Instance.LoginUiPicUrl + CoverName + ".jpg";
            WWW NewCoverWWW = WWWFileCache.LoadFromCacheOrDownload(CdnPath, ClientPath);

            //此处只让协成先走到可用状态，无法阻塞工程运行
            while (!NewCoverWWW.isDone)
            {
                yield return null;
            }

            Texture2D NewTexture = NewCoverWWW.texture;

            if (NewTexture != null)
            {
                //保存图片到本地
                WWWFileCache.SaveCache(ClientPath, NewCoverWWW);
                // The index advances only after a texture arrives; on failure the same next index
                // is tried again on the next launch.
                PlayerPrefs.SetInt("CoverNumber", NextCoverNumber);
            }

            NewCoverWWW.Dispose();
        }

        yield return null;
    }
}
