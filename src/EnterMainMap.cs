/*
 * Reward window that shows cash, key and diamond gains, then hands control back to MainUI when the
 * player continues.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class EnterMainMap : MonoBehaviour
{
    public Text cashText;
    public Text keyText;
    public Text diamondText;
    public void Init(int cash,int key,int diamond)
    {
        // Each amount is shown with a plus sign, so a cash of 50 reads "+50".
        cashText.text = "+" + cash.ToString();
        keyText.text = "+" + key.ToString();
        diamondText.text = "+" + diamond.ToString();
        gameObject.SetActive(true);
    }
    public void ContinueButton()
    {
        GetComponentInParent<MainUI>().addTexture.SetActive(true);
        GetComponentInParent<MainUI>().GotoMainPage(2);
        gameObject.SetActive(false);
    }
}
