/*
 * Scales a layout element's preferred width with screen aspect; a 9:16 screen gives 1080.
 */
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix]
public class RankingViewAdjust : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
        GetComponent<LayoutElement>().preferredWidth = 1080 * ((float)Screen.width / Screen.height) / 0.5625f;
    }
}
