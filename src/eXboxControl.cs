/// <summary>
/// Xbox controller buttons listed here: A (0) and X (1).
/// </summary>
public enum eXboxControl
{
    A,
    X
}
