/// <summary>
/// Plain cooldown rate stat, relying entirely on base stat behavior.
/// </summary>
public class CStatCooldownRate : CStat
{
    public CStatCooldownRate(CStatCooldownRateProto proto, CStatElement owner) : base(proto, owner) { }
}
