/*
 * Component whose Init takes a design and leaves everything unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using XLua;

[Hotfix]
public class WorksListCell : MonoBehaviour {

    public void Init(DesignBean Works) {
    }
}
