/*
 * Fills a guide text after enabling, choosing between two TextContentMeta texts by whether FBTools
 * has a login id.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FirstStepChangeText : MonoBehaviour
{
    public Text contentText;

    private void OnEnable()
	{
        StartCoroutine(ChangeText());
	}

    private IEnumerator ChangeText()
    {
        // The text swap happens at the end of the enabling frame, not during OnEnable itself.
        yield return new WaitForEndOfFrame();
        if (!string.IsNullOrEmpty(FBTools.Instance.LoginFbId))
        {
            // Literal backslash-n sequences become real line breaks, and {0} is then filled with
            // the player's user name.
            contentText.text = TextContentMeta.GetText(8003).Replace("\\n", "\n");
            contentText.text = string.Format(contentText.text, PlayerData.Instance.UserName);
        }
        else
        {
            contentText.text = TextContentMeta.GetText(8051).Replace("\\n", "\n");
        }
    }
}
