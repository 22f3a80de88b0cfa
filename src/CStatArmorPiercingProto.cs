/*
 * Prototype whose Create builds an armor piercing stat for the owner.
 */
using System;

[Serializable]
public class CStatArmorPiercingProto : CStatProto
{
    public override CStat Create(CStatElement owner)
    {
        return new CStatArmorPiercing(this, owner);
    }
}
