/*
 * Prototype whose Create builds a homing rate stat for the owner.
 */
using System;

[Serializable]
public class CStatHomingRateProto : CStatProto
{
    public override CStat Create(CStatElement owner)
    {
        return new CStatHomingRate(this, owner);
    }
}
