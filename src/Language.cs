/// <summary>
/// TextContent ids of dialog texts: 6001 is the notice title, 5005 the OK button.
/// </summary>
public static class Language
{
    public enum Enum
    {
        OK = 5005,
        DIALOG_TIMEOUT = 6001
    }
}
