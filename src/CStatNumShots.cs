/// <summary>
/// Plain shot count stat, relying entirely on base stat behavior.
/// </summary>
public class CStatNumShots : CStat
{
    public CStatNumShots(CStatNumShotsProto proto, CStatElement owner) : base(proto, owner) { }
}
