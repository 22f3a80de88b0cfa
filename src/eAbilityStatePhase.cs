/// <summary>
/// Phases within an ability state: Begin, Loop and End, numbered 0 to 2.
/// </summary>
public enum eAbilityStatePhase
{
    Begin,
    Loop,
    End
}
