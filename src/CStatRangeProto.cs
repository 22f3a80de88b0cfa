/*
 * Prototype whose Create builds a range stat for the given owner.
 */
using System;

[Serializable]
public class CStatRangeProto : CStatProto
{
    public override CStat Create(CStatElement owner)
    {
        return new CStatRange(this, owner);
    }
}
