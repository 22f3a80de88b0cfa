/// <summary>
/// Plain armor piercing stat, relying entirely on base stat behavior.
/// </summary>
public class CStatArmorPiercing : CStat
{
    public CStatArmorPiercing(CStatArmorPiercingProto proto, CStatElement owner) : base(proto, owner) { }
}
