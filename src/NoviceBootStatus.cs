/// <summary>
/// 1-based guide numbers for NoviceBootMgr.ShowPopup: 4 follows the first vote.
/// </summary>
public static class NoviceBootStatus
{
    public const int VoteAward = 4;
}
