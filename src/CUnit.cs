/*
 * One entity class covers both creeps and towers and picks its behaviour from the proto's
 * EntityType. Spawning caches the tower entity link, and controller creation makes a creep or
 * tower controller and caches the creep one. Goal distance, waypoint and forward queries defer to
 * these cached parts when they exist. The class also works out sell and upgrade prices, player
 * damage on reaching the goal, and physics shutdown when a creep dies.
 */
using UnityEngine;

public class CUnit : CEntity
{
    private TowerEntityLink     mCachedTowerEntityLink;
    private CCreepController    mCachedCreepController;

    public CUnit(CUnitProto proto) : base(proto)
    {
    }

    public CUnitProto           GetProto()
    {
        return mProto as CUnitProto;
    }

    public override void        OnSpawned()
    {
        if (mObjectLink != null && GetProto().EntityType == eEntityType.Tower)
        {
            // The "as" cast leaves the cache null when the link is not a TowerEntityLink, and
            // GetRealForward then falls back to the base facing.
            mCachedTowerEntityLink = mObjectLink as TowerEntityLink;
        }

        base.OnSpawned();
    }
    
    public override void        CreateEntityController()
    {
        // Only creeps and towers get a controller here; any other EntityType leaves mController
        // untouched.
        switch (GetProto().EntityType)
        {
            case eEntityType.Creep:
                mController = new CCreepController(this);
                mCachedCreepController = mController as CCreepController;
                return;

            case eEntityType.Tower:
                mController = new CTowerController(this);
                return;
        }
    }

    public override uint        GetWaypointsToGoal()
    {
        if (mCachedCreepController != null)
        {
            return mCachedCreepController.WaypointsToGoal();
        }
        return base.GetWaypointsToGoal();
    }

    public override float       GetRealDistanceToGoalSquared()
    {
        switch (GetProto().EntityType)
        {
            case eEntityType.Creep:
                CCreepController creepController = mController as CCreepController;
                return creepController.GetRealDistanceToGoalSquared();
        }
        return base.GetRealDistanceToGoalSquared();
    }

    public override Vector3     GetRealForward()
    {
        if (mCachedTowerEntityLink != null)
        {
            return mCachedTowerEntityLink.GetTurretForward();
        }
        return base.GetRealForward();
    }

    /// <summary>
    /// The sell price is the base price plus the cost of current upgrades, scaled by map state:
    /// nothing once the map is won or lost, the full amount in the None state, and half otherwise.
    /// For example, 100 plus 50 of upgrades sells for 75 during play, and 151 gives 75.5, which is
    /// truncated to 75.
    /// </summary>
    public uint                 GetSellCostAmount()
    {
        CCostCurrencyProto cost = GetProto().Cost as CCostCurrencyProto;
        if (cost == null || cost.Currencies == null || cost.Currencies.Count == 0)
        {
            CLog.Error("something terrible has happened, no valid cost info for {0}", this);
            return 0;
        }
        uint val = cost.Currencies[0].Amount;
        val += ProgressionElement.GetCostOfCurrentUpgrades();
        
        float percentage = 0.5f;
        switch (CGame.Instance.CurrentMap.State)
        {
            case eMapState.Won:
            case eMapState.Lost:
                {
                    percentage = 0.0f;
                }
                break;

            case eMapState.None:
                {
                    percentage = 1.0f;
                }
                break;
        }

        return (uint)(val * percentage);
    }
    
    public uint                 GetUpgradeCostAmount()
    {
        CCostCurrencyProto cost = GetUpgradeCost();
        if (cost == null || cost.Currencies == null || cost.Currencies.Count == 0)
        {
            // With no usable upgrade cost, 9999 is returned instead.
            return 9999;
        }
        return cost.Currencies[0].Amount;
    }

    public override void        OnReachedGoal()
    {
        // Only land movers cost the player health, by the proto's PlayerDamage.
        if (GetMoveType() == eEntityMoveType.Land)
        {
            CGame.Instance.Player.AdjustHealth(-GetProto().PlayerDamage);
        }

        base.OnReachedGoal();
    }

    protected override void OnDied()
    {
        if (GetProto().EntityType == eEntityType.Creep)
        {
            // A dying creep's rigidbody is made kinematic with gravity off before the base death
            // handling runs, so physics stops moving the body.
            if (mObjectLink != null && mObjectLink.GetComponent<Rigidbody>() != null)
            {
                mObjectLink.GetComponent<Rigidbody>().isKinematic = true;
                mObjectLink.GetComponent<Rigidbody>().useGravity = false;
            }
        }
        base.OnDied();
    }
}
