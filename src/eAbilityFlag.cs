/// <summary>
/// Ability flag values, with None as the sole member.
/// </summary>
public enum eAbilityFlag
{
    None
}
