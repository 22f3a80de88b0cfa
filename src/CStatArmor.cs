/// <summary>
/// Plain armor stat; all value handling comes from the base class.
/// </summary>
public class CStatArmor : CStat
{
    public CStatArmor(CStatArmorProto proto, CStatElement owner) : base(proto, owner) { }
}
