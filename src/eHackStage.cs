/// <summary>
/// Hack stages numbered from 0: Pursuing, Hacking, Leaving and Returning.
/// </summary>
public enum eHackStage
{
    Pursuing = 0,
    Hacking,
    Leaving,
    Returning
}
