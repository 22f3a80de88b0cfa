/*
 * Prototype whose Create builds a cooldown rate stat for the owner.
 */
using System;

[Serializable]
public class CStatCooldownRateProto : CStatProto
{
    public override CStat Create(CStatElement owner)
    {
        return new CStatCooldownRate(this, owner);
    }
}
