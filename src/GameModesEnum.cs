/// <summary>
/// How a level is won and lost: Simple has no limit, the others count steps or water.
/// </summary>
public enum GameModesEnum
{
    Simple,
    LimitedSteps,
    LimitedWater
}
