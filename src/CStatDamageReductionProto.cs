/*
 * Prototype whose Create builds a damage reduction stat for the owner.
 */
using System;

[Serializable]
public class CStatDamageReductionProto : CStatProto
{
    public override CStat Create(CStatElement owner)
    {
        return new CStatDamageReduction(this, owner);
    }
}
