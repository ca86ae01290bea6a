/*
 * Sizes a layout element so its preferred height follows the rect's width at the
 * DefaultWidth:DefaultHeight ratio, for the first ten frames only.
 */
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix]
public class ImageSizeAdaption : MonoBehaviour
{
    public float DefaultHeight;
    public float DefaultWidth;

    private LayoutElement WorksLe;
    private RectTransform WorksRt;

    private int WaitFps = 0;

    void Start()
    {
        WorksLe = gameObject.GetComponent<LayoutElement>();
        WorksRt = gameObject.GetComponent<RectTransform>();
    }

    void Update()
    {
        if (WaitFps < 10)
        {
            // Example: width 300 with defaults 100 wide and 50 high gives a height of 150.
            WorksLe.preferredHeight = WorksRt.sizeDelta.x / DefaultWidth * DefaultHeight;
            WaitFps++;
        }
    }
}
