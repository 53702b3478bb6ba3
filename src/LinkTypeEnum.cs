/// <summary>
/// A Free cell can be turned; In holds the water source and Out the exit.
/// </summary>
public enum LinkTypeEnum
{
    Free,
    In,
    Out
}
