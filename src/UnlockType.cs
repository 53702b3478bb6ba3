/// <summary>
/// How the locked chapters were opened: not yet, by a watched ad or by a purchase.
/// </summary>
public enum UnlockType
{
    None,
    Advertises,
    Purchase
}
