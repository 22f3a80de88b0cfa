using System.Collections.Generic;

public interface ICurrencyOwner
{
    List<CCurrency> Currencies { get; }
    CCurrency GetCurrency(eCurrencyType type);
    bool HasCurrencyAmount(CCurrency currency);
    bool CanAfford(CCostCurrencyProto cost);
    bool SpendCost(CCostCurrencyProto cost);
    bool SpendCurrencyAmount(CCurrency currency);
    bool AddCost(CCostCurrencyProto cost);
    bool AddCurrencyAmount(CCurrency currency);
}
