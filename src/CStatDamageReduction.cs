/// <summary>
/// Plain damage reduction stat, relying entirely on base stat behavior.
/// </summary>
public class CStatDamageReduction : CStat
{
    public CStatDamageReduction(CStatDamageReductionProto proto, CStatElement owner) : base(proto, owner) { }
}
