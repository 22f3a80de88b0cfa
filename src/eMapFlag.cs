/// <summary>
/// Map flags: NightMap is 0 and WinGame is 1, not bit masks.
/// </summary>
public enum eMapFlag
{
    NightMap,
    WinGame
}
