/// <summary>
/// The aqueduct pieces a cell can hold. The Fixed kinds never turn.
/// </summary>
public enum ShapeTypeEnum
{
    None,
    Straight,
    Corner,
    Tee,
    StraightFixed,
    CornerFixed,
    TeeFixed
}
