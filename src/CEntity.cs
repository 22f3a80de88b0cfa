/*
 * Turns a proto into a live entity and carries it through spawning, per-frame updates, death and
 * cleanup. Spawn loads the prefab, builds the controller, attaches the entity to a parent and
 * spawns the proto's attached children through CGame, and each child then attaches back to this
 * entity. Die and OnReachedGoal both end in EndLife, which runs once, settles the attached
 * children and notifies the died handlers and CGame. Position and rotation come from the prefab's
 * transform when there is one, and from cached fields otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runtime game object built from a CEntityProto: its elements, flags and team come from the
/// proto; Spawn gives it its prefab (EntityLink) and controller.
/// </summary>
public class CEntity : ISimTargetable, ISimTargeter, ICombatParticipant, IConditionQuery
{
    public delegate void OnEntityDiedDelegate(CEntity entity);
    public delegate void OnEntityDamagedDelegate(CCombat combat, float healthDamage, float shieldDamage);
    /// <summary>
    /// IsStunned starts with false and passes it through every handler; the value left by the last
    /// handler is the answer.
    /// </summary>
    public delegate void OnEntityStunStatusDelegate(ref bool stunned);

    /// <summary>
    /// Each handler starts as an empty delegate, so it can be invoked when nothing has subscribed.
    /// </summary>
    public OnEntityDiedDelegate DiedHandler = (entity) => {};
    public OnEntityDamagedDelegate EntityDamagedHandler = (combat, healthDamage, shieldDamage) => {};
    public OnEntityStunStatusDelegate EntityStunStatusHandler = delegate(ref bool stunned) {};

    /// <summary>
    /// Shared by all entities: each constructor takes the next number, starting from 0.
    /// </summary>
    private static int mNextID = 0;

    protected CEntityProto mProto;
    protected EntityLink mObjectLink;
    protected CEntityController mController;

    private List<eEntityFlag> mFlags;
    private Vector3 mPosition;
    private Quaternion mRotation = Quaternion.identity;
    private float mAge;

    public CEntity(CEntityProto proto)
    {
        mProto = proto;
        ID = mNextID++;
        // Creeps start on the enemy team and every other type on the player team; SetTeamID can
        // change this later.
        TeamID = (byte)(proto.EntityType == eEntityType.Creep ? eTeamID.Enemy_01 : eTeamID.Player_01);
        // Copied so that SetFlag changes this entity only, not the proto's list.
        mFlags = proto.EntityFlags != null ? new List<eEntityFlag>(proto.EntityFlags) : new List<eEntityFlag>();
        AttachedChildren = new List<CEntity>();

        // Built before any Spawn: CPlayer's constructor and CTowerController's read them.
        StatElement = new CStatElement(proto.StatElementProto, this);
        AbilityElement = new CAbilityElement(proto.AbilityElementProto, this);
        // Null when the proto has no progression data; the upgrade methods check for that.
        ProgressionElement = proto.ProgressionElementProto != null ? proto.ProgressionElementProto.Create(this) as CProgressionElement : null;
    }

    public int ID { get; private set; }
    public byte TeamID { get; private set; }
    public bool Dead { get; private set; }

    public CStatElement StatElement { get; private set; }
    public CAbilityElement AbilityElement { get; private set; }
    public CProgressionElement ProgressionElement { get; private set; }

    public EntityLink ObjectLink { get { return mObjectLink; } }
    public CEntityController Controller { get { return mController; } }

    public CEntity AttachedTo { get; private set; }
    public List<CEntity> AttachedChildren { get; private set; }
    public bool IsAttached { get { return AttachedTo != null; } }

    public CEntityProto GetProto()
    {
        return mProto;
    }

    public virtual void Reset()
    {
        Dead = false;
        mAge = 0f;
    }

    public void Spawn(Vector3 position, Quaternion rotation, CEntity attachParent, int attachIndex)
    {
        // Cached so the position getters still work when no prefab is spawned.
        mPosition = position;
        mRotation = rotation;

        if (!string.IsNullOrEmpty(mProto.PrefabName))
        {
            GameObject prefab = CResourceCache.Load(mProto.PrefabName) as GameObject;
            // A missing prefab or EntityLink is logged, and the entity carries on without a linked
            // object.
            if (prefab == null)
            {
                CLog.Error("couldn't load prefab {0} for {1}", mProto.PrefabName, mProto);
            }
            else
            {
                mObjectLink = TrashMan.spawn(prefab, position, rotation).GetComponent<EntityLink>();
                if (mObjectLink == null)
                {
                    CLog.Error("prefab {0} of {1} has no EntityLink", mProto.PrefabName, mProto);
                }
            }
        }

        // Runs before AttachTo, which notifies the controller, and is virtual so subclasses can
        // supply their own controller.
        CreateEntityController();

        if (mObjectLink != null)
        {
            mObjectLink.SetLink(this);
        }

        if (attachParent != null)
        {
            AttachTo(attachParent, attachIndex);
        }

        if (mProto.AttachEntityInfos != null)
        {
            for (int i = 0; i < mProto.AttachEntityInfos.Count; ++i)
            {
                CAttachEntityInfo info = mProto.AttachEntityInfos[i];
                Transform attach = mObjectLink != null ? mObjectLink.GetAttachTransform(info.AttachIndex) : null;
                // The child's own Spawn attaches it here at AttachIndex; without an attach
                // transform it starts at this entity's pose.
                CGame.Instance.SpawnEntity(info.ProtoName,
                    attach != null ? attach.position : GetPosition(),
                    attach != null ? attach.rotation : GetRotation(),
                    this, info.AttachIndex);
            }
        }

        SpawnEffect(mProto.BirthPrefabName);

        OnSpawned();
    }

    private void AttachTo(CEntity parent, int attachIndex)
    {
        AttachedTo = parent;
        parent.AttachedChildren.Add(this);

        Transform attach = parent.ObjectLink != null ? parent.ObjectLink.GetAttachTransform(attachIndex) : null;
        if (attach != null && mObjectLink != null)
        {
            mObjectLink.transform.parent = attach;
            // Subtracting DummyAttach puts the child's attach point, rather than its origin, on
            // the parent's attach transform.
            mObjectLink.transform.localPosition = -mProto.DummyAttach;
            mObjectLink.transform.localRotation = Quaternion.identity;
        }

        if (mController != null)
        {
            mController.OnOwnerAttached(parent);
        }
    }

    private void Detach()
    {
        // The entity stays in the old parent's AttachedChildren; EndLife skips such entries by
        // checking AttachedTo.
        AttachedTo = null;
        if (mObjectLink != null)
        {
            mObjectLink.transform.parent = null;
        }
        if (mController != null)
        {
            mController.OnOwnerDetached();
        }
    }

    public virtual void CreateEntityController()
    {
        mController = new CEntityController(this);
    }

    public virtual void OnSpawned()
    {
    }

    public virtual void OnUpdate()
    {
        StatElement.OnUpdate();
        AbilityElement.OnUpdate();
        if (mController != null)
        {
            mController.OnUpdate();
        }

        // A Lifespan of 0 or less means no time limit. With Lifespan 5 and updates of 0.1, Die is
        // called once mAge reaches 5, after about 50 updates; an Immortal entity survives these
        // calls.
        if (mProto.Lifespan > 0f && !Dead)
        {
            mAge += SimTime.deltaTime;
            if (mAge >= mProto.Lifespan)
            {
                Die();
            }
        }
    }

    public void OnFixedUpdate()
    {
        AbilityElement.OnFixedUpdate();
        if (mController != null)
        {
            mController.OnFixedUpdate();
        }
    }

    public void OnLateUpdate()
    {
        if (mController != null)
        {
            mController.OnLateUpdate();
        }
    }

    public void Die()
    {
        // Immortal entities ignore Die, including the call EndLife makes on attached children.
        if (IsFlagSet(eEntityFlag.Immortal))
        {
            return;
        }
        EndLife(true);
    }

    public virtual void OnReachedGoal()
    {
        // An entity that is already dead shows no goal flyout.
        if (Dead)
        {
            return;
        }
        FlyoutManager.SpawnReachedGoalFlyout(CResourceCache.Load(mProto.ReachedGoalPrefabName) as GameObject, GetPosition());
        EndLife(false);
    }

    /// <summary>
    /// A killed entity pays its loot and shows its death prefab; one that reached its goal does
    /// neither and drops its attached children.
    /// </summary>
    private void EndLife(bool killed)
    {
        // Dead is set before anything else, so a second Die or goal call made during the handlers
        // returns here and the entity ends only once.
        if (Dead)
        {
            return;
        }
        Dead = true;

        OnDied();

        if (killed)
        {
            PayLoot();
            SpawnEffect(mProto.DeathPrefabName);
        }

        for (int i = 0; i < AttachedChildren.Count; ++i)
        {
            CEntity child = AttachedChildren[i];
            // Skips dead children and entries that were detached earlier.
            if (child.Dead || child.AttachedTo != this)
            {
                continue;
            }
            // Reaching the goal always releases the children; a kill releases them only with
            // DetachChildrenOnDeath and otherwise kills them too.
            if (!killed || IsFlagSet(eEntityFlag.DetachChildrenOnDeath))
            {
                child.Detach();
            }
            else
            {
                child.Die();
            }
        }

        // Listeners run only after the death effects and the children are settled.
        DiedHandler(this);
        CGame.Instance.OnEntityDied(this);
    }

    protected virtual void OnDied()
    {
    }

    private void PayLoot()
    {
        if (string.IsNullOrEmpty(mProto.LootTable))
        {
            return;
        }

        CLootTableProto loot = CGame.GameDB.GetProto<CLootTableProto>(mProto.LootTable);
        if (loot == null || loot.RewardTable == null)
        {
            return;
        }

        // Every rolled reward is applied to the player, and currency rewards also get a flyout at
        // this entity.
        foreach (rds.IRDSObject item in loot.RewardTable.Result)
        {
            CRDSReward reward = item as CRDSReward;
            if (reward == null || reward.RewardProto == null)
            {
                continue;
            }

            reward.RewardProto.Apply(CGame.Instance.Player);

            CRewardCurrencyProto currencyReward = reward.RewardProto as CRewardCurrencyProto;
            if (currencyReward != null && currencyReward.Reward != null)
            {
                FlyoutManager.SpawnCurrencyFlyout(currencyReward.Reward, GetPosition(), true);
            }
        }

        // The loot table's effect plays once, after all rewards.
        SpawnEffect(loot.FXPrefab);
    }

    private void SpawnEffect(string prefabName)
    {
        GameObject prefab = CResourceCache.Load(prefabName) as GameObject;
        if (prefab != null)
        {
            TrashMan.spawn(prefab, GetPosition(), GetRotation());
        }
    }

    public void Cleanup()
    {
        // Abilities are cancelled before the controller is cleaned up and the object is despawned.
        AbilityElement.CancelAllAbilities();

        if (mController != null)
        {
            mController.Cleanup();
        }

        if (mObjectLink != null)
        {
            // The pose is copied into the cached fields and the object is unparented before it
            // goes back to the pool.
            mPosition = GetPosition();
            mRotation = GetRotation();
            mObjectLink.PreDespawn();
            mObjectLink.transform.parent = null;
            TrashMan.despawn(mObjectLink.gameObject);
        }
    }

    public void Throw(Vector3 impulse, bool throwAirborne)
    {
        // Dead entities are never thrown, and Air movers only when throwAirborne is set.
        if (Dead || (GetMoveType() == eEntityMoveType.Air && !throwAirborne))
        {
            return;
        }

        Rigidbody body = mObjectLink != null ? mObjectLink.GetComponent<Rigidbody>() : null;
        if (body != null)
        {
            // Hands the body to physics; the creep controller's UpdateFalling makes it kinematic
            // again when it lands.
            body.isKinematic = false;
            body.useGravity = true;
            body.AddForce(impulse, ForceMode.Impulse);
        }

        if (mController != null)
        {
            mController.OnOwnerThrown();
        }
    }

    public bool Upgrade()
    {
        if (!HasUpgradesRemaining())
        {
            return false;
        }
        // The cost is spent before the progression upgrade runs; HasUpgradesRemaining has already
        // made sure ProgressionElement exists.
        if (!CGame.Instance.Player.SpendCost(GetUpgradeCost()))
        {
            return false;
        }
        return ProgressionElement.Upgrade();
    }

    public uint GetUpgradeLevel()
    {
        // Entities without progression report level 1 and a null cost.
        return ProgressionElement != null ? ProgressionElement.UpgradeLevel : 1;
    }

    public CCostCurrencyProto GetUpgradeCost()
    {
        return ProgressionElement != null ? ProgressionElement.GetUpgradeCost() : null;
    }

    public bool HasUpgradesRemaining()
    {
        return ProgressionElement != null && ProgressionElement.HasUpgradesRemaining();
    }

    public void ActivateAllAbilities()
    {
        for (int i = 0; i < AbilityElement.Abilities.Count; ++i)
        {
            AbilityElement.Abilities[i].Activate();
        }
    }

    public bool IsFlagSet(eEntityFlag flag)
    {
        return mFlags.Contains(flag);
    }

    public void SetFlag(eEntityFlag flag, bool set)
    {
        // Removing an absent flag does nothing, and a flag set twice is stored once.
        if (!set)
        {
            mFlags.Remove(flag);
        }
        else if (!mFlags.Contains(flag))
        {
            mFlags.Add(flag);
        }
    }

    public void SetTeamID(byte teamID)
    {
        TeamID = teamID;
    }

    public int GetTeamID()
    {
        return TeamID;
    }

    public bool AllEnemiesDefeated()
    {
        throw new NotSupportedException();
    }

    public bool IsTower()
    {
        return mProto.EntityType == eEntityType.Tower;
    }

    public bool IsStunned()
    {
        bool stunned = false;
        EntityStunStatusHandler(ref stunned);
        return stunned;
    }

    public bool IsAirborne()
    {
        return mController != null && mController.IsAirborne();
    }

    public bool CanBeTargeted()
    {
        if (Dead || IsFlagSet(eEntityFlag.Untargetable))
        {
            return false;
        }
        // Any running ability that makes its owner untargetable hides the entity.
        for (int i = 0; i < AbilityElement.Abilities.Count; ++i)
        {
            if (AbilityElement.Abilities[i].IsRunning && AbilityElement.Abilities[i].GetProto().MakesOwnerUntargetable)
            {
                return false;
            }
        }
        return true;
    }

    public bool CanBeTargetedBy(ISimTargeter targeter)
    {
        return true;
    }

    public bool CanBeHacked()
    {
        // Only creeps that are unattached, targetable and not already marked for hacking qualify.
        return mProto.EntityType == eEntityType.Creep && !IsAttached && CanBeTargeted() && !IsFlagSet(eEntityFlag.TargetedForHacking);
    }

    public bool IsFacingTarget(ISimTargetable target, float toleranceDegrees)
    {
        Vector3 toTarget = target.GetPosition() - GetPosition();
        Vector3 forward = GetRealForward();
        toTarget.y = 0f;
        forward.y = 0f;
        // Within 0.01 of the target on the ground plane the angle is meaningless, so the entity
        // counts as facing it. Otherwise a target 20 degrees off passes a tolerance of 30.
        if (toTarget.sqrMagnitude < 0.0001f)
        {
            return true;
        }
        return Vector3.Angle(forward, toTarget) <= toleranceDegrees;
    }

    public void OnDamaged(CCombat combat, float healthDamage, float shieldDamage)
    {
        EntityDamagedHandler(combat, healthDamage, shieldDamage);
    }

    public void ChargeShieldsToFull()
    {
        CStatShields shields = StatElement.GetStat<CStatShields>();
        if (shields != null)
        {
            // Shields refill to their base value; entities without shields are left unchanged.
            shields.SetValue(shields.BaseValue);
        }
    }

    /// <summary>
    /// Max health is the health stat's base value, or 0 without the stat.
    /// </summary>
    public float GetMaxHealth()
    {
        CStatHealth health = StatElement.GetStat<CStatHealth>();
        return health != null ? health.BaseValue : 0f;
    }

    public float GetHealthFraction()
    {
        CStatHealth health = StatElement.GetStat<CStatHealth>();
        // Without a health stat the entity reads as full health.
        return health != null ? health.GetFraction() : 1f;
    }

    public float GetHealthDeficit()
    {
        CStatHealth health = StatElement.GetStat<CStatHealth>();
        // A base of 100 and a current value of 60 give a deficit of 40.
        return health != null ? health.BaseValue - health.Value : 0f;
    }

    public float GetRange()
    {
        return StatElement.GetStatValue<CStatRange>();
    }

    public CStatElement GetStatElement()
    {
        return StatElement;
    }

    /// <summary>
    /// Maps an element proto type to this entity's element; any other type gives null.
    /// </summary>
    public CElement GetElement<T>() where T : CElementProto
    {
        if (typeof(T) == typeof(CStatElementProto))
        {
            return StatElement;
        }
        if (typeof(T) == typeof(CAbilityElementProto))
        {
            return AbilityElement;
        }
        if (typeof(T) == typeof(CProgressionElementProto))
        {
            return ProgressionElement;
        }
        return null;
    }

    public ISimTargetable GetOwner()
    {
        return this;
    }

    public CEntity GetRootParent()
    {
        CEntity root = this;
        // Walks up the AttachedTo chain; an unattached entity is its own root.
        while (root.AttachedTo != null)
        {
            root = root.AttachedTo;
        }
        return root;
    }

    public virtual void AddCurrentTargets(ref List<ISimTargetable> targets)
    {
        // Adds nothing when there is no controller or it has no current target.
        if (mController != null && mController.CurrentTarget != null)
        {
            targets.Add(mController.CurrentTarget);
        }
    }

    public eEntityMoveType GetMoveType()
    {
        return mProto.MoveType;
    }

    /// <summary>
    /// Defaults for entities without a goal route.
    /// </summary>
    public virtual uint GetWaypointsToGoal()
    {
        return 0;
    }

    public virtual float GetRealDistanceToGoalSquared()
    {
        return 0f;
    }

    public float GetReticleScaleMultiplier()
    {
        return 1f;
    }

    public GameObject GetGameObject()
    {
        return mObjectLink != null ? mObjectLink.gameObject : null;
    }

    public Vector3 GetPosition()
    {
        // The linked object's transform decides while it exists; the cached fields cover entities
        // without one.
        return mObjectLink != null ? mObjectLink.transform.position : mPosition;
    }

    public void SetPosition(Vector3 position)
    {
        if (mObjectLink != null)
        {
            mObjectLink.transform.position = position;
        }
        else
        {
            mPosition = position;
        }
    }

    public Quaternion GetRotation()
    {
        return mObjectLink != null ? mObjectLink.transform.rotation : mRotation;
    }

    public void SetRotation(Quaternion rotation)
    {
        if (mObjectLink != null)
        {
            mObjectLink.transform.rotation = rotation;
        }
        else
        {
            mRotation = rotation;
        }
    }

    public Vector3 GetForwardVector()
    {
        return GetRotation() * Vector3.forward;
    }

    public Vector3 GetUpVector()
    {
        return GetRotation() * Vector3.up;
    }

    public virtual Vector3 GetRealForward()
    {
        return GetForwardVector();
    }

    public Vector3 GetImpactPoint()
    {
        // Falls back to the entity's position when the prefab defines no impact point.
        if (mObjectLink != null && mObjectLink.ImpactPoint != null)
        {
            return mObjectLink.ImpactPoint.position;
        }
        return GetPosition();
    }

    public CLaunchPointInfo GetCurrentLaunchPoint()
    {
        return mObjectLink != null ? mObjectLink.GetCurrentLaunchPoint() : null;
    }

    public void CycleLaunchPoint()
    {
        if (mObjectLink != null)
        {
            mObjectLink.CycleLaunchPoint();
        }
    }

    public override string ToString()
    {
        return string.Format("{0} #{1}", mProto, ID);
    }
}
