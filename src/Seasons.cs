/// <summary>
/// Season choices; None comes first, so it is the enum's default value.
/// </summary>
public enum Seasons
{
    None,
    Normal,
    Winter,
    Christmas,
    Halloween
}
