/*
 * Shows the m_Pressed object only while a pointer is held on this element. Pointer events set a
 * flag and Update copies it to the object each frame, so moving the pointer off the element also
 * hides it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonPressedCtr : MonoBehaviour, IPointerDownHandler,IPointerUpHandler,IPointerExitHandler
{
	[SerializeField]private GameObject m_Pressed;
	private bool isDown = false;
	
	// Update is called once per frame
	void Update () {
		if(isDown)
		{
			m_Pressed.SetActive(true);
		}
		else
		{
			m_Pressed.SetActive(false);
		}
	}
	void IPointerDownHandler.OnPointerDown (PointerEventData eventData)
	{
		isDown = true;
	}
	void IPointerUpHandler.OnPointerUp (PointerEventData eventData)
	{
		isDown = false;
	}
	void IPointerExitHandler.OnPointerExit (PointerEventData eventData)
	{
		isDown = false;
	}
}
