/// <summary>
/// Each update adds this stat's Value times the frame delta to the owner's speed stat, which is
/// looked up once and cached. Nothing happens while the owning entity is attached or airborne, and
/// a missing owner element or entity is logged.
/// </summary>
public class CStatAcceleration : CStat
{
    public CStatAcceleration(CStatAccelerationProto proto, CStatElement owner) : base(proto, owner) { }

    public override void OnUpdate()
    {
        UpdateSpeed();

        base.OnUpdate();
    }
    private CStatSpeed mCachedSpeedStat;

    public void UpdateSpeed()
    {
        if (OwnerElement == null)
        {
            CLog.Error("owner element is null for {0}", this);
            return;
        }

        if (mCachedSpeedStat == null) {
            mCachedSpeedStat = OwnerElement.GetStat<CStatSpeed>();
            // Without a speed stat, the lookup repeats on the next update.
            if (mCachedSpeedStat == null) return;
        }

        CEntity owner = OwnerElement.OwnerEntity;

        if (owner == null)
        {
            CLog.Error("owner element's owner entity is null for {0}", this);
            return;
        }

        if (owner.IsAttached)
            return;

        if (owner.IsAirborne())
            return;

        mCachedSpeedStat.AdjustValue( SimTime.deltaTime * this.Value);
    }
}
