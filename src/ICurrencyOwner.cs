/// <summary>
/// Reports whether the implementer can pay a given currency cost.
/// </summary>
public interface ICurrencyOwner
{
    bool CanAfford(CCostCurrencyProto cost);
}
