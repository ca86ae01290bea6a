/*
 * SkipShow resets and reloads the vote list through VoteLoopCtrl.Init, BackHide clears its cells,
 * and the other two hooks do nothing.
 */
using UnityEngine;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class VoteMgr : MonoBehaviour, IPanelUIBase
{
    [SerializeField]
    private VoteLoopCtrl MyVoteLoopCtrl;

    public void SkipShow()
    {
        MyVoteLoopCtrl.Init();
    }

    public void SkipHide()
    {
        
    }

    public void BackShow()
    {
        
    }

    public void BackHide()
    {
        MyVoteLoopCtrl.CleanCell();
    }
}
