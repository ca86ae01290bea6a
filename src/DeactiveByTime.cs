/*
 * Hides its own object m_Time seconds after each time it is enabled, so turning it on again
 * restarts the countdown.
 */
using UnityEngine;
using UnityEngine.UI;

[XLua.Hotfix(XLua.HotfixFlag.Stateless)]
public class DeactiveByTime : MonoBehaviour
{
    public float m_Time;
    float m_remain;

    void OnEnable()
    {
        m_remain = m_Time;
    }

    void Update()
    {
        m_remain -= Time.deltaTime;
        // With m_Time zero or less, the object hides on the first frame.
        if (m_remain <= 0)
        {
            this.gameObject.SetActive(false);
        }
    }
}
