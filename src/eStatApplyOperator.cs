/// <summary>
/// How a stat value is applied: added (0) or multiplied (1).
/// </summary>
public enum eStatApplyOperator
{
    Add,
    Multiply
}
