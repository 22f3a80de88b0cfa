/// <summary>
/// Plain power stat; all value handling comes from the base class.
/// </summary>
public class CStatPower : CStat
{
    public CStatPower(CStatPowerProto proto, CStatElement owner) : base(proto, owner) { }
}
