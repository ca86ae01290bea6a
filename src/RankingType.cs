/// <summary>
/// Which ranking board a list shows: level (exp), stars, friends, stars this month.
/// </summary>
public enum RankingType
{
    exp,
    star,
    friend,
    mothstar
}
