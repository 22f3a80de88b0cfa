/// <summary>
/// Shield stat whose adjustments are capped at its base value.
/// </summary>
public class CStatShields : CStat
{
    public CStatShields(CStatShieldsProto proto, CStatElement owner) : base(proto, owner) { }

    public override bool BaseIsMax()
    {
        return true;
    }
}
