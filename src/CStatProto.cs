/*
 * Serializable prototype holding a stat's base value, zero-start flag and the operator used when
 * one stat is applied to another. Each concrete prototype's Create builds the matching stat, and a
 * prototype converts implicitly to its base value. A new prototype subclass must be added to the
 * XmlInclude list for the XML serializer to read it.
 */
using System;
using System.Xml.Serialization;

[Serializable]
[XmlInclude(typeof(CStatNumShotsProto))]
[XmlInclude(typeof(CStatHealthProto))]
[XmlInclude(typeof(CStatPowerProto))]
[XmlInclude(typeof(CStatArmorProto))]
[XmlInclude(typeof(CStatEnergyProto))]
[XmlInclude(typeof(CStatCooldownRateProto))]
[XmlInclude(typeof(CStatShieldsProto))]
[XmlInclude(typeof(CStatDamageReductionProto))]
[XmlInclude(typeof(CStatArmorPiercingProto))]
[XmlInclude(typeof(CStatRangeProto))]
[XmlInclude(typeof(CStatAccelerationProto))]
[XmlInclude(typeof(CStatShieldRechargeProto))]
[XmlInclude(typeof(CStatSpeedProto))]
[XmlInclude(typeof(CStatHomingRateProto))]
public abstract class CStatProto
{
    public float BaseValue;
    public bool ZeroInitialValue;
    public eStatApplyOperator Operator;

    public static implicit operator float(CStatProto d)
    {
        return d.BaseValue;
    }

    public abstract CStat Create(CStatElement owner);
}
