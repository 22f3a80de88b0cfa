/*
 * Prototype whose Create builds a power stat for the given owner.
 */
using System;

[Serializable]
public class CStatPowerProto : CStatProto
{
    public override CStat Create(CStatElement owner)
    {
        return new CStatPower(this, owner);
    }
}
