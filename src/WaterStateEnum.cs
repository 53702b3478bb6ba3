/// <summary>
/// The water at a connector: none, running through, or pouring out as a waterfall.
/// </summary>
public enum WaterStateEnum
{
    WaterTurnOff,
    WaterTurnOn,
    WaterFall
}
