/*
 * Hint popup whose title, body and click texts come from TextContentMeta, and which hides itself
 * on the next left mouse release.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuidesLigntingHint : MonoBehaviour
{
    public Text hintText;
    public Text title;
    public Text clickText;
    private void Update()
    {
        // A release anywhere on screen closes the popup; the click position is not checked.
        if (Input.GetMouseButtonUp(0))
        {
            gameObject.SetActive(false);
        }
    }
    public void ShowPop(int textId)
    {
        gameObject.SetActive(true);
        title.text = TextContentMeta.GetText(6225).Replace("\\n", "\n");
        hintText.text = TextContentMeta.GetText(textId).Replace("\\n", "\n");
        clickText.text= TextContentMeta.GetText(8001).Replace("\\n", "\n");
    }
}
