/// <summary>
/// Health stat capped at its base. Any change that leaves the multiplied value at or below zero
/// kills the owning entity.
/// </summary>
public class CStatHealth : CStat
{
    public CStatHealth(CStatHealthProto proto, CStatElement owner) : base(proto, owner) { }

    public override void OnChanged()
    {
        if (Value <= 0)
        {
            CGame.Instance.Kill(OwnerElement.OwnerEntity);
        }
    }

    public override bool BaseIsMax()
    {
        return true;
    }
}
