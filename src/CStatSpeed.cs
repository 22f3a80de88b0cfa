/// <summary>
/// Plain speed stat; all value handling comes from the base class.
/// </summary>
public class CStatSpeed : CStat
{
    public CStatSpeed(CStatSpeedProto proto, CStatElement owner) : base(proto, owner) { }
}
