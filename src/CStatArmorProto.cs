/*
 * Prototype whose Create builds an armor stat for the given owner.
 */
using System;

[Serializable]
public class CStatArmorProto : CStatProto
{
    public override CStat Create(CStatElement owner)
    {
        return new CStatArmor(this, owner);
    }
}
