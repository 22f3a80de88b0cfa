/// <summary>
/// Each update adds this stat's Value times the frame delta to the owner's shields. The shield stat
/// is looked up on every tick, and the step is skipped when it is absent.
/// </summary>
public class CStatShieldRecharge : CStat
{
    public CStatShieldRecharge(CStatShieldRechargeProto proto, CStatElement owner) : base(proto, owner) { }

    public override void OnUpdate()
    {
        CStatShields shieldStat = OwnerElement.GetStat<CStatShields>();
        if (shieldStat != null)
        {
            shieldStat.AdjustValue(SimTime.deltaTime * this.Value);
        }
        base.OnUpdate();
    }
}
