/// <summary>
/// Map states; None is 0, so a default value means no state.
/// </summary>
public enum eMapState
{
    None = 0,
    Idle,
    Running,
    Paused,
    Won,
    Lost
}
