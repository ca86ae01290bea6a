/*
 * Shows a short text hint and fades it out. ShowPopup makes the hint visible and frontmost, sets
 * its text from TextContentMeta, and restarts a coroutine that keeps the background fully opaque
 * for two seconds, fades it, then scales the hint to zero.
 */
using UnityEngine;
using System.Collections;
using XLua;
using System.Collections.Generic;
using UnityEngine.UI;

[Hotfix(HotfixFlag.Stateless)]
public class LightHintCtr : MonoBehaviour
{
    public Text contentText;
    public GameObject backGroundImg;
    public void ShowPopup(int textID)
    {
        GetComponent<RectTransform>().localScale = Vector3.one;
        GetComponent<RectTransform>().SetAsLastSibling();
        contentText.text = TextContentMeta.GetText(textID);
        // Stopping any fade already running lets a new hint get its full two seconds.
        StopAllCoroutines();
        StartCoroutine(HintDisappear());
    }

    void ClosePopup()
    {
        GetComponent<RectTransform>().localScale = Vector3.zero;
    }

    public IEnumerator HintDisappear()
    {
        Image img = backGroundImg.GetComponent<Image>();
        img.color = new Color(img.color.r, img.color.g, img.color.b, 1f);
        yield return new WaitForSeconds(2f);
        while (img.color.a > 0)
        {
            // Alpha drops by fixedDeltaTime on each fixed step, so the fade from full to zero
            // takes about one second.
            img.color = new Color(img.color.r, img.color.g, img.color.b, img.color.a - Time.fixedDeltaTime);
            yield return new WaitForFixedUpdate();
        }
        ClosePopup();
        yield return 0;

    }

}
