/// <summary>
/// Medal values from None (0) through Bronze and Silver to Gold (3).
/// </summary>
public enum eMedal
{
    None,
    Bronze,
    Silver,
    Gold
}
