/// <summary>
/// Energy stat capped at its base that regains two units per unit of simulated time while the
/// current map is running.
/// </summary>
public class CStatEnergy : CStat
{
    public CStatEnergy(CStatEnergyProto proto, CStatElement owner) : base(proto, owner) { }

    public override void OnUpdate()
    {
        if (CGame.Instance.CurrentMap != null && CGame.Instance.CurrentMap.State == eMapState.Running)
        {
            AdjustValue(SimTime.deltaTime * 2f);
        }
        base.OnUpdate();
    }

    public override bool BaseIsMax()
    {
        return true;
    }
}
