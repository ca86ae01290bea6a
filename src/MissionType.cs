/// <summary>
/// MissionMeta.MissionTypeId: 1 daily, 2 series, 3 normal (challenge).
/// </summary>
public enum MissionType
{
    MISSION_NONE = 0,
    MISSION_DAILY = 1,
    MISSION_SERIES = 2,
    MISSION_NORMAL = 3
}
