/*
 * Generic RDS entry holding one value of type T; the full constructor sets the value along with
 * its probability, unique, always and enabled flags.
 */
using System;

[Serializable]
public class CRDSSerializableValue<T> : CRDSSerializableObject
{
    public CRDSSerializableValue()
    {
    }

    public CRDSSerializableValue(T value, double probability, bool unique, bool always, bool enabled)
    {
        Value = value;
        Probability = probability;
        Unique = unique;
        Always = always;
        Enabled = enabled;
    }

    public T Value
    {
        get;
        set;
    }
}
