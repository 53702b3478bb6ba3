/// <summary>
/// Marks a component that takes taps.
/// </summary>
public interface IControl
{
}
