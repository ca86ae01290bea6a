/// <summary>
/// What the filter screen was opened from: nothing, a brand or a furniture type.
/// </summary>
public enum FilterType
{
    NONE,
    BRAND,
    TYPE
}
