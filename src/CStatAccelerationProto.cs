/*
 * Prototype that creates an acceleration stat bound to the given owner element.
 */
using System;
using System.Xml.Serialization;

[Serializable]
public class CStatAccelerationProto : CStatProto
{
    public bool Auto { get; set; }

    public override CStat Create(CStatElement owner)
    {
        return new CStatAcceleration(this, owner);
    }
}
