/*
 * Prototype whose Create builds a shields stat for the given owner.
 */
using System;

[Serializable]
public class CStatShieldsProto : CStatProto
{
    public override CStat Create(CStatElement owner)
    {
        return new CStatShields(this, owner);
    }
}
