/*
 * Spins the object around its local Z axis at m_Speed degrees per second, independent of frame
 * rate.
 */
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class LoadingRotation : MonoBehaviour
{
    public float m_Speed;

    void Update ()
    {
        this.transform.localRotation = this.transform.localRotation*Quaternion.AngleAxis(Time.deltaTime*this.m_Speed,Vector3.forward);
    }
}
