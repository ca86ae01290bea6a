/*
 * On start, moves this object's material to render queue 2450 and logs the resulting value.
 */
using UnityEngine;

public class ChangeRenderQueue : MonoBehaviour {
    // Use this for initialization
    void Start () {
        Renderer r = this.GetComponent<Renderer>();
        if (r != null)
        {
            r.material.renderQueue = 2450;
            Debug.Log(r.material.renderQueue);
        }
    }

}
