/// <summary>
/// Plain range stat; all value handling comes from the base class.
/// </summary>
public class CStatRange : CStat
{
    public CStatRange(CStatRangeProto proto, CStatElement owner) : base(proto, owner) { }
}
