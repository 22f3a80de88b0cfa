/// <summary>
/// Game setting keys: no damage, debug tower fill, and automatic wave start.
/// </summary>
public enum eGameSetting
{
    NoDamage,
    DebugFillWithTowers,
    AutoStartWaves
}
