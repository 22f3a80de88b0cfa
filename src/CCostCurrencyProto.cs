/*
 * A cost made of several currency amounts. The owner decides whether it is affordable, and
 * GetAmount totals the amounts, so entries of 10 and 5 give 15 and an empty list gives 0.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
public class CCostCurrencyProto : CCostProto
{
    public CCostCurrencyProto()
    {
        Currencies = new List<CCurrency>();
    }

    [XmlArrayItem("Currency")]
    public List<CCurrency> Currencies { get; set; }

    public override bool CanAfford(ICurrencyOwner owner)
    {
        return owner.CanAfford(this);
    }

    public override uint GetAmount()
    {
        uint amount = 0;
        for (int i = 0; i < Currencies.Count; ++i)
        {
            amount += Currencies[i].Amount;
        }
        return amount;
    }
}
