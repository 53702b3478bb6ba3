/// <summary>
/// The saved state of a level. Every state from Open on counts as open, and a later state is a
/// better result.
/// </summary>
public enum LevelStateEnum
{
    Locked = -1,
    Open = 0,
    Passed,
    OneStar,
    TwoStars,
    ThreeStars
}
