/*
 * Holds one voting pair: two fixed works, their mission id, and the users and vote state that a
 * successful vote fills in through UpdateData.
 */
using XLua;

[Hotfix]
public class VoteGroupData
{
    public DesignBean Works1 { get; private set; }    //作品数据 
    public DesignBean Works2 { get; private set; }    //作品数据 

    //改变的数据
    public PlayerBean User1 { get; set; }
    public PlayerBean User2 { get; set; }
    public bool IsVote { get; private set; }
    public long VoteId { get; private set; }
    public int MissionId { get; private set; }    //专题ID


    public VoteGroupData(DesignBean WorksL, DesignBean WorksR)
    {
        Works1 = WorksL;
        Works2 = WorksR;
        User1 = null;
        User2 = null;
        IsVote = false;
        VoteId = 0;
        // MissionId is read from the left work alone.
        MissionId = WorksL.missionId;
    }

    /// <summary>
    /// 更新作品数据
    /// </summary>
    /// <param name="UserL"></param>
    /// <param name="UserR"></param>
    public void UpdateData(PlayerBean UserL, PlayerBean UserR, long VoteWorksId)
    {
        User1 = UserL;
        User2 = UserR;
        // Within this class IsVote only turns true, here, and is never set back to false.
        IsVote = true;
        VoteId = VoteWorksId;
    }
}
