/*
 * Prototype whose Create builds a speed stat for the given owner.
 */
using System;

[Serializable]
public class CStatSpeedProto : CStatProto
{
    public override CStat Create(CStatElement owner)
    {
        return new CStatSpeed(this, owner);
    }
}
