/// <summary>
/// Plain homing rate stat, relying entirely on base stat behavior.
/// </summary>
public class CStatHomingRate : CStat
{
    public CStatHomingRate(CStatHomingRateProto proto, CStatElement owner) : base(proto, owner) { }
}
