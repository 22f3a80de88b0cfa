/*
 * Prototype whose Create builds an energy stat for the given owner.
 */
using System;

[Serializable]
public class CStatEnergyProto : CStatProto
{
    public override CStat Create(CStatElement owner)
    {
        return new CStatEnergy(this, owner);
    }
}
