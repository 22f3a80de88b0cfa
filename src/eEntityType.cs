/// <summary>
/// Entity categories, numbered from 0 for Unit through 7 for Hazard.
/// </summary>
public enum eEntityType
{
    Unit,
    Creep,
    Tower,
    Projectile,
    Player,
    Small,
    Ambient,
    Hazard
}
