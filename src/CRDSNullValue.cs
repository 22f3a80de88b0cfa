/*
 * Enabled, non-unique value entry with a null value and a given probability.
 */
using System;

[Serializable]
public class CRDSNullValue : CRDSSerializableValue<object>
{
    public CRDSNullValue()
    {
    }

    public CRDSNullValue(double probability)
        : base(null, probability, false, false, true)
    {
    }
}
