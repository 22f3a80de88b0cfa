/*
 * Prototype whose Create builds a shot count stat for the owner.
 */
using System;

[Serializable]
public class CStatNumShotsProto : CStatProto
{
    public override CStat Create(CStatElement owner)
    {
        return new CStatNumShots(this, owner);
    }
}
