/*
 * Base for costs read from XML; XmlInclude lets the serializer read the currency subclass, and
 * ToString shows the total amount.
 */
using System;
using System.Xml.Serialization;

[Serializable]
[XmlInclude(typeof(CCostCurrencyProto))]
public abstract class CCostProto
{
    public abstract bool CanAfford(ICurrencyOwner owner);

    public abstract uint GetAmount();

    public override string ToString()
    {
        return GetAmount().ToString();
    }
}
