/*
 * Prototype whose Create builds a health stat for the given owner.
 */
using System;

[Serializable]
public class CStatHealthProto : CStatProto
{
    public override CStat Create(CStatElement owner)
    {
        return new CStatHealth(this, owner);
    }
}
