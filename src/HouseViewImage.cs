/*
 * Keeps a house image at the aspect ratio of its starting layout size and scales an attached house
 * UI to match its width. Clicks on the image are mapped into the viewport of the view's camera and
 * raycast into the scene. A hit on furniture selects or clears its slot, and a hit on nothing
 * clears the selection.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class HouseViewImage : MonoBehaviour, IPointerClickHandler
{
    public RectTransform m_HouseUI
    {
        get
        {
            return m_houseUITransform;
        }
        set
        {
            m_houseUITransform = value;
        }
    }
    private RectTransform m_houseUITransform;
    private HouseView m_view;
    private LayoutElement m_layout;
    private float m_width;
    private float m_height;
    // Use this for initialization
    private void Start ()
    {
        m_view	= GetComponentInParent<HouseView>();
        m_layout= GetComponent<LayoutElement>();
        // The starting preferred size sets the reference ratio and the width at which the house UI
        // has a scale of 1.
        m_height= m_layout.preferredHeight;
        m_width	= m_layout.preferredWidth;
    }
	
	// Update is called once per frame
	private void Update ()
    {
        Rect rect;

        rect    = (transform as RectTransform).rect;
        // Height follows width at the reference ratio; for example, a 400×300 reference at a width
        // of 800 gives 600. The threshold stops the layout being rewritten on every frame.
        var height  = rect.width * m_height / m_width;
        if (Mathf.Abs(height - m_layout.preferredHeight) > 0.0001f)
        {
            m_layout.preferredHeight = height;
        }
        if (m_HouseUI != null)
        {
            rect        = (transform as RectTransform).rect;
            // For example, a width of 800 over a reference width of 400 gives a uniform scale of
            // 2.
            float scale = rect.width / m_width;
            if (Mathf.Abs(scale - m_HouseUI.localScale.x) > 0.0001f)
            {
                m_HouseUI.localScale= new Vector3(scale, scale, scale);
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        var rt      = (transform as RectTransform);
        Vector2 localPoint;

        RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, eventData.position, eventData.pressEventCamera, out localPoint);
        var cam     = m_view.m_camera;
        // localPoint is measured from the pivot, so dividing by the size and adding the pivot
        // gives 0 to 1 across the rect. For example, a pivot of 0.5, a width of 200 and x = -50
        // give 0.25.
        var ray     = cam.ViewportPointToRay(new Vector3(localPoint.x / rt.rect.size.x + rt.pivot.x, localPoint.y / rt.rect.size.y + rt.pivot.y, 0));
        RaycastHit hitinfo;
        FurnitureObject obj = null;
        // The ray reaches 100 units, tests all layers (-1) and includes trigger colliders.
        if (Physics.Raycast(ray, out hitinfo, 100, -1, QueryTriggerInteraction.Collide))
        {
            obj     = hitinfo.collider.GetComponent<FurnitureObject>();
        }
        if (obj != null)
        {
            // A new slot is selected and scrolled to; clicking the already-selected slot calls
            // SelectFurniture(0) instead. An empty hit resets the slot to 0 only when a positive
            // slot is selected.
            if (m_view.CurrentSlot != obj.m_slot)
            {
                m_view.SelectSlot(obj.m_slot);     //选中了建筑
                m_view.ScrollToFurniture(obj.m_id);
            }
            else
            {
                m_view.SelectFurniture(0);    //隐藏气泡
            }
        }
        else
        {
            if (m_view.CurrentSlot > 0)
            {
                m_view.SelectSlot(0);         //选中了地面
            }
        }
    }
}
