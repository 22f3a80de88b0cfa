/// <summary>
/// Currency types; Credits is the only one, so it is 0.
/// </summary>
public enum eCurrencyType
{
    Credits
}
