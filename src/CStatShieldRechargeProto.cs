/*
 * Prototype whose Create builds a shield recharge stat for the owner.
 */
using System;

[Serializable]
public class CStatShieldRechargeProto : CStatProto
{
    public override CStat Create(CStatElement owner)
    {
        return new CStatShieldRecharge(this, owner);
    }
}
