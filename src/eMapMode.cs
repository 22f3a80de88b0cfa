/// <summary>
/// Map modes: Default (0) or Endless (1).
/// </summary>
public enum eMapMode
{
    Default,
    Endless
}
