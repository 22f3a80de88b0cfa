/*
 * Holds one amount of one currency type, serialized to XML with the type as a "type" attribute and
 * the amount as element text. Adjust changes the amount in place and refuses to go below zero,
 * while + and - build new instances and leave both operands untouched.
 */
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
public class CCurrency {
	public CCurrency() {}
    public CCurrency(eCurrencyType type, uint amount) {
        CurrencyType = type;
        Amount = amount;
    }

    public CCurrency(CCurrency otherCurrency) {
        CurrencyType = otherCurrency.CurrencyType;
        Amount = otherCurrency.Amount;
    }

    [XmlAttribute("type")]
    public eCurrencyType CurrencyType { get; set; }

    [XmlText]
    public uint Amount { get; set; }

    public bool Equals(CCurrency other) {
        if (other == null) {
            return false;
        }

        return other.CurrencyType == CurrencyType && other.Amount == Amount;
    }

    /// <summary>
    /// Amount and delta are added as a signed long, so the check catches underflow: Amount 5 with
    /// delta -7 gives -2, returns false and leaves Amount at 5.
    /// </summary>
    public bool Adjust(int delta) {
        if (Amount + delta < 0) {
            return false;
        }

        Amount = (uint)(Amount + delta);
        return true;
    }

    public override string ToString() {
        return string.Format("{0} {1}", Amount, CurrencyType);
    }

    public static CCurrency operator +(CCurrency c1, CCurrency c2) {
        if (c1.CurrencyType != c2.CurrencyType) {
            CLog.Error("currencies have mismatched types: {0} and {1}", c1.CurrencyType, c2.CurrencyType);
            // Returns c1 itself, not a copy.
            return c1;
        }

        return new CCurrency(c1.CurrencyType, c1.Amount + c2.Amount);
    }

    public static CCurrency operator -(CCurrency c1, CCurrency c2) {
        if (c1.CurrencyType != c2.CurrencyType) {
            CLog.Error("currencies have mismatched types: {0} and {1}", c1.CurrencyType, c2.CurrencyType);
            return c1;
        }

        return new CCurrency(c1.CurrencyType, c1.Amount > c2.Amount ? c1.Amount - c2.Amount : 0);
    }
}
