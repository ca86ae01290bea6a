/*
 * Shows a handle object only while its vertical position is changing, sampling it about every
 * tenth of a second.
 */
using UnityEngine;
using UnityEngine.UI;

public class HandleCtr : MonoBehaviour
{
    [SerializeField ]
    Transform m_Handle;

    float m_offsetTime = 0.1f;
    float m_timer;

    Vector3 FirstV3;
    Vector3 SecondV3;

    

    void LateUpdate()
    {
        // A timer at zero marks a new sample window, so its starting position is recorded.
        if (m_timer <= 0)
        {
            FirstV3 = m_Handle.position;
        }

        m_timer += Time.deltaTime;
        if (m_timer > m_offsetTime)
        {
            m_timer = 0f;

            SecondV3 = m_Handle.position;

            // Compared exactly, so any change in y counts as movement.
            if(FirstV3.y== SecondV3.y)
            {
                m_Handle.gameObject.SetActive(false);
            }
            else
            {
                m_Handle.gameObject.SetActive(true);
            }

        }
    }


}
