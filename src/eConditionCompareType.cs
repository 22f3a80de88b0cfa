/// <summary>
/// Comparisons a condition may use: equality or inequality.
/// </summary>
public enum eConditionCompareType
{
    Equal,
    NotEqual
}
