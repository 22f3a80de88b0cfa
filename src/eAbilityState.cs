/// <summary>
/// Ability states: Idle is 0, followed by Casting and Executing.
/// </summary>
public enum eAbilityState
{
    Idle = 0,
    Casting,
    Executing
}
