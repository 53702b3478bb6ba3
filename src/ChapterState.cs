/// <summary>
/// The two states of a chapter: locked or open.
/// </summary>
public enum ChapterState
{
    Locked,
    Open
}
