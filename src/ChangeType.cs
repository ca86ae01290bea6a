/// <summary>
/// The kind of gain a top banner shows (ChangeClass.Type).
/// </summary>
public enum ChangeType
{
    MONEY,
    DIAMOND,
    KEY,
    EXP,
    FBLOGIN,
    FURNITURE
}
