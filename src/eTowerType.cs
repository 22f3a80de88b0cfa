/// <summary>
/// Tower kinds: Ground (0) or AntiAir (1).
/// </summary>
public enum eTowerType
{
    Ground,
    AntiAir
}
