/*
 * Drives one clickable bubble that marks a furniture slot in the house view. Init copies the slot
 * index and base position from a template bubble, finds the loading indicator and icon among the
 * children, then looks up the slot's config for the mission scene to get the icon resource and
 * scale. Init must run before UpdateImage, which reads the loading child, the icon and the slot
 * config. UpdateImage chooses between a loading, a premise, an optional and a required look.
 * Clicks either toggle the slot's selection on the view or cancel its furniture load.
 */
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class HouseViewBubble : MonoBehaviour
{
    public int m_index;
    /// <summary>
    /// Gives the type ids from the slot config found in Init, or null when no config was found.
    /// </summary>
    public int[] m_type { get { return m_meta != null ? m_meta.TypesId : null; } }
    
    private HouseView m_view;
    /// <summary>
    /// Copied from the template in Init; resetBasePosition and the camera-based adjustBasePosition
    /// both measure from it.
    /// </summary>
    private Vector2 m_originPosition;
    
    private Image               m_icon;
    private GameObject          m_loading;
    /// <summary>
    /// Set to null before each lookup in Init, so a failed lookup does not keep the previous slot's
    /// config.
    /// </summary>
    private TypeIconMeta.TypeIconSlot m_meta;
    private string              m_iconRes;
    /// <summary>
    /// Set in Init and applied as a uniform localScale only in the optional and required looks; the
    /// loading and premise looks use a scale of 1.
    /// </summary>
    private float               m_iconScale;

    private void Awake()
    {
        // The click handler is registered once here, so this object needs a Button component.
        var btn = GetComponent<Button>();
        btn.onClick.AddListener(OnButtonClick);
    }

    public void Init(HouseViewBubble source, HouseView view, string missionScene)
    {
        m_index         = source.m_index;
        // The origin comes from the template, not from this object, so a cloned bubble starts
        // where the template sits.
        m_originPosition= (source.transform as RectTransform).anchoredPosition;
        resetBasePosition();

        m_view = view;
        // The child search runs only on the first Init; later calls reuse what it found. A child
        // with LoadingRotation becomes the loading indicator, and the first other child with an
        // Image becomes the icon, which is moved down 20 units just once.
        if (m_loading == null && m_icon == null)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                if (child.GetComponent<LoadingRotation>() != null)
                {
                    m_loading = child.gameObject;
                }
                else if (m_icon == null)
                {
                    m_icon = transform.GetChild(i).GetComponent<Image>();
                    if (m_icon != null)
                    {
                        var rt = m_icon.gameObject.transform as RectTransform;
                        var p  = rt.localPosition;
                        p.y -= 20.0f;
                        rt.localPosition = p;
                    }
                }
            }
        }

        m_meta = null;
        // TryGetValue leaves m_meta null when the scene has no entry for this index, which leads
        // to the error log below.
        TypeIconMeta.GetFirstScene(missionScene).Slot.TryGetValue(m_index, out m_meta);

        // With no type ids or no icon, the sprite, resource name and scale keep whatever values
        // they already had.
        if (m_meta != null && m_meta.TypesId.Length > 0 && m_icon != null)
        {
            var furType = FurnitureTypeMeta.Get(m_meta.TypesId[0]);
            if (furType == null) Debug.Log("TypeIconMeta 表填写错误， 找不到对应的家具");
            m_iconRes   = furType != null ? furType.FurnitureTypeIcon : null;
            m_icon.sprite = Resources.Load<Sprite>("FurnitureTypeIcon/" + m_iconRes);
            // Scale maps the icon's current rect width onto the configured size. For example, a
            // size of 120 over a width of 80 gives a scale of 1.5. A type the table lacks keeps
            // the template's size.
            m_iconScale = furType != null ? furType.FurnitureTypeIconSize / m_icon.rectTransform.rect.width : 1f;
        }
        else if (m_meta == null)
        {
            Debug.LogError(string.Format("TypeIconMeta没找到位置 任务:{0} 位置:{1}", missionScene, m_index));
        }
    }

    public void UpdateImage(bool selected, bool parentReady, bool loading)
    {
        // The background is this object's own Image. After the branches, this object's rect is
        // sized to that sprite's rect, so each background shows at its native size and localScale
        // applies on top.
        var bkIcon = GetComponent<Image>();
        m_loading.SetActive(loading);
        bkIcon.enabled      = !loading;

        // Loading takes priority, then the premise check, then optional slots; every other slot
        // gets the required look.
        if (loading)
        {
            m_icon.gameObject.SetActive(false);
            transform.localScale = Vector3.one;
        }
        else if (m_meta.PremiseIconId > 0 && !parentReady)
        {
            // A positive PremiseIconId with parentReady false hides the icon and shows the
            // above-bubble background at scale 1.
            m_icon.gameObject.SetActive(false);
            
            bkIcon.sprite = Resources.Load<Sprite>("Bubble/bubble_optional_above"); //前置建筑未建造
            transform.localScale = Vector3.one;
        }
        else if (TypeIconMeta.IsSlotOptional(m_index))
        {
            m_icon.gameObject.SetActive(true);
            if (selected)
            {
                // Selected optional slots use the "_pre" icon from the optional folder together
                // with the pre_color background.
                m_icon.sprite = Resources.Load<Sprite>("FurnitureTypeIconOptional/" + m_iconRes + "_pre");
                bkIcon.sprite = Resources.Load<Sprite>("Bubble/bubble_optional_pre_color");
            }
            else
            {
                m_icon.sprite = Resources.Load<Sprite>("FurnitureTypeIconOptional/" + m_iconRes);
                bkIcon.sprite = Resources.Load<Sprite>("Bubble/bubble_optional_color");
            }
            
            transform.localScale = (m_iconScale * Vector3.one);
        }
        else
        {
            m_icon.gameObject.SetActive(true);
            m_icon.sprite = Resources.Load<Sprite>("FurnitureTypeIcon/" + m_iconRes + "_pre");
            if (selected)
            {
                m_icon.sprite = Resources.Load<Sprite>("FurnitureTypeIcon/" + m_iconRes + "_pre");
                bkIcon.sprite = Resources.Load<Sprite>("Bubble/bubble_required_pre_color");
            }
            else
            {
                // Unselected required slots use the plain icon name and the required_color
                // background.
                m_icon.sprite = Resources.Load<Sprite>("FurnitureTypeIcon/" + m_iconRes);
                bkIcon.sprite = Resources.Load<Sprite>("Bubble/bubble_required_color");
            }

            transform.localScale = (m_iconScale * Vector3.one);
        }

        (transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, bkIcon.sprite.rect.width);
        (transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, bkIcon.sprite.rect.height);
    }

    public void OnButtonClick()
    {
        MusicManager.Instance.PlayPress();
        if (m_view != null)
        {
            // While the icon shows, clicking the current slot passes -1 and clicking any other
            // slot selects it. While loading, the click cancels this slot's load. In any other
            // state the click only plays the press sound.
            if (m_icon.gameObject.activeSelf)
            {
                if (m_view.CurrentSlot != m_index)
                {
                    m_view.SelectSlot(m_index);
                }
                else
                {
                    m_view.SelectSlot(-1);
                }
            }
            else if (m_loading.gameObject.activeSelf)
            {
                m_view.CancelLoadFurniture(m_index);
            }
        }
    }
    
    public void adjustBasePosition(Vector3 slotPosition, Vector3 newPosition, Camera cam)
    {
        // The viewport difference between the two world points is halved and then scaled by the
        // render texture size. For example, a shift of 0.1 in viewport x on a 1024-wide texture
        // moves the bubble 0.05 × 1024 = 51.2 units.
        var adjust = cam.WorldToViewportPoint(newPosition) - cam.WorldToViewportPoint(slotPosition);
        adjust /= 2.0f;

        (transform as RectTransform).anchoredPosition = m_originPosition + new Vector2(
            adjust.x * cam.targetTexture.width,
            adjust.y * cam.targetTexture.height
        );
    }
    
    public void adjustBasePosition(HouseViewBubble preBuddle)
    {
        // Stacks this bubble above preBuddle: 90 units plus half the extra height its scale adds.
        // For example, a scale of 1.5 and a height of 100 give 90 + 0.5 × 100 / 2 = 115.
        var pos = (preBuddle.transform as RectTransform).anchoredPosition;
        (transform as RectTransform).anchoredPosition = pos + new Vector2(0, 90 + (preBuddle.m_iconScale - 1) * (preBuddle.transform as RectTransform).sizeDelta.y / 2);

    }

    /// <summary>
    /// Undoes either adjustBasePosition overload.
    /// </summary>
    public void resetBasePosition()
    {
        (transform as RectTransform).anchoredPosition = m_originPosition;
    }
}
