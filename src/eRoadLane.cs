/// <summary>
/// Road lanes: Left, Center and Right, numbered 0 to 2.
/// </summary>
public enum eRoadLane
{
    Left,
    Center,
    Right
}
