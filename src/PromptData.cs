/// <summary>
/// TextContent ids of light hints: 4013 says the tutorial must be finished first.
/// </summary>
public static class PromptData
{
    public const int AchieveFoream = 4013;
}
