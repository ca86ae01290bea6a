/*
 * Shows a feed cell in one of two layouts, the system one for type 2 content and the personal one
 * otherwise, and passes the content to that layout's PersonLabel with true for system.
 */
using UnityEngine;
using UnityEngine.UI;

[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
public class CircleOfFriendGroupCtr : MonoBehaviour
{
    public ContentBean contentData;
    
    public GameObject systemLabel;

    public GameObject personLabel;
    
    public void CheckGroup(ContentBean getData, PlayerBean getUserBean = null, bool skip = true)
    {
        // The content is kept on the cell so it can be read back after reuse.
        contentData = getData;
        if (contentData.type==2)
        {
            systemLabel.SetActive(true);
            personLabel.SetActive(false);
            systemLabel.GetComponent<PersonLabel>().SetValue(getData,true, getUserBean,skip);
        }
        else
        {
            systemLabel.SetActive(false);
            personLabel.SetActive(true);
            personLabel.GetComponent<PersonLabel>().SetValue(getData,false, getUserBean,skip);
        }
    }
}
