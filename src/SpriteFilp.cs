/// <summary>
/// TextContent ids of mission state texts: 3009 says the mission has ended.
/// </summary>
public static class SpriteFilp
{
    public enum TYPE
    {
        START = 3009
    }
}
