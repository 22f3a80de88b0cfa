/*
 * Fires projectiles in one burst. Targets are gathered once at execute start, one projectile is
 * spawned at each target for every shot in the owner's shot stat, and the ability then finishes
 * straight away. Each projectile takes its team and source from the owner's root parent and
 * carries the ability's combat. Unless it propels itself, it is given a launch velocity chosen by
 * the proto flags. Every projectile uses the owner's current launch point and then cycles it, so a
 * burst spreads across launch points.
 */
using System;
using UnityEngine;

public class CAbilityFireProjectile : CAbility
{
    public CAbilityFireProjectile(CAbilityProto proto, CAbilityElement ownerElement)
        : base(proto, ownerElement)
    {
    }

    public CAbilityFireProjectileProto GetProto()
    {
        return mProto as CAbilityFireProjectileProto;
    }

    protected override void OnStartExecute()
    {
        GetTargets(true);

        // Example: two shots and three targets spawn six projectiles, each from the next launch
        // point.
        int numShots = (int)(OwnerEntity.StatElement.GetStatValue<CStatNumShots>());
        for (int shotIndex = 0; shotIndex < numShots; ++shotIndex)
        {
            FireAtAllTargets();
        }

        // Nothing runs over time after the burst, so the ability finishes within this same call.
        Finish();

        base.OnStartExecute();
    }

    private void FireAtAllTargets()
    {
        if (mTargets.Count == 0)
        {
            return;
        }

        for (int index = 0; index < mTargets.Count; ++index)
        {
            FireAtTarget(mTargets[index]);
        }
    }

    private void FireAtTarget(ISimTargetable target)
    {
        Transform ownerTransform = OwnerEntity.ObjectLink.transform;
        CLaunchPointInfo lpInfo = OwnerEntity.GetCurrentLaunchPoint();
        Transform lp = lpInfo.LaunchOrigin;
        // The direction is measured from the owner's transform, not from the launch point.
        Vector3 direction = target.GetPosition() - ownerTransform.position;
        Vector3 position = lp.position;
        Quaternion rotation = GetProto().UseLaunchRotation ? lp.rotation : Quaternion.LookRotation(direction.normalized);
        CProjectile projectile = CGame.Instance.SpawnEntity(GetProto().ProjectileName, position, rotation) as CProjectile;
        projectile.SetTeamID(OwnerEntity.GetRootParent().TeamID);
        projectile.SetSource(OwnerEntity.GetRootParent());
        projectile.SetTarget(target);
        projectile.SetBaseCombat(mCombat);

        if (!projectile.GetProto().SelfPropelled)
        {
            Vector3 launchVelocity;
            // Ground targeting takes precedence over UseLaunchRotation; otherwise the speed stat
            // scales either the launch point's forward or the unit direction to the target.
            if (GetProto().TargetGround)
            {
                launchVelocity = CUtility.CalculateParabolicLaunchVelocity(position, target.GetPosition(), lp.forward);
            }
            else if (GetProto().UseLaunchRotation)
            {
                launchVelocity = lp.forward * (float)(projectile.StatElement.GetStat<CStatSpeed>());
            }
            else
            {
                launchVelocity = direction.normalized * (float)(projectile.StatElement.GetStat<CStatSpeed>());
            }
            projectile.SetVelocity(launchVelocity);
        }

        // The launch effect is optional; an empty name spawns nothing.
        if (!string.IsNullOrEmpty(GetProto().LaunchPrefabName))
        {
            TrashMan.spawn(CResourceCache.Load(GetProto().LaunchPrefabName) as GameObject, lp.position, lp.rotation);
        }

        OwnerEntity.ObjectLink.OnLaunched(lpInfo);
        // Cycling after every projectile moves the next one to the following launch point.
        OwnerEntity.CycleLaunchPoint();
    }
}

[Serializable]
public class CAbilityFireProjectileProto : CAbilityProto
{
    public CAbilityFireProjectileProto() { }

    public string ProjectileName { get; set; }
    public string LaunchPrefabName { get; set; }
    public bool UseLaunchRotation { get; set; }
    public bool TargetGround { get; set; }

    public override CAbility Create(CAbilityElement ownerElement)
    {
        return new CAbilityFireProjectile(this, ownerElement);
    }

    public override void Preload()
    {
        // A missing projectile proto is skipped, and only the launch prefab is loaded.
        CEntityProto projectileProto = CGame.GameDB.GetProto<CEntityProto>(ProjectileName);
        if (projectileProto != null)
        {
            projectileProto.Preload();
        }
        CResourceCache.Load(LaunchPrefabName);

        base.Preload();
    }
}
