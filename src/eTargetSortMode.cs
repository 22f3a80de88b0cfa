/// <summary>
/// Target sort orders: nearest, farthest, closest to goal, or closest to goal globally.
/// </summary>
public enum eTargetSortMode
{
    Nearest,
    Farthest,
    ClosestToGoal,
    GlobalClosestToGoal
}
