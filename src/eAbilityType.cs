/// <summary>
/// Ability types, with Default as the only value.
/// </summary>
public enum eAbilityType
{
    Default
}
