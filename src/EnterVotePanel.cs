/*
 * Opens the VoteMgr panel through MainUI when this object is disabled.
 */
using UnityEngine;

public class EnterVotePanel : MonoBehaviour
{
    private void OnDisable()
    {
        this.gameObject.GetComponentInParent<MainUI>().ShowPanel<VoteMgr>();
    }
}
