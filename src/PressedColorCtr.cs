/*
 * Shows a pressed overlay only once a pointer has been held down over the object for more than 0.2
 * seconds.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PressedColorCtr : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    [SerializeField]
    private GameObject m_Pressed;

    private float lastIsDownTime;
    private bool isDown;
    private float delay = 0.2f; 

    private void Update()
    {
        if (isDown)
        {
            if (Time.time-lastIsDownTime > delay)
            {
                m_Pressed.SetActive(true);
                // Resetting the timestamp repeats the activation every 0.2 seconds while the
                // pointer is held.
                lastIsDownTime = Time.time;
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isDown = true;
        lastIsDownTime = Time.time;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Release stops the timer but leaves the overlay on; only pointer exit hides it.
        isDown = false;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isDown = false;
        m_Pressed.SetActive(false);
    }
}
