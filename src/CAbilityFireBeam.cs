/*
 * Runs a channelled beam attack. At cast, one cast effect per shot is attached to successive owner
 * launch points. At execute, one beam per stored launch point is spawned toward the first target
 * found. While executing, the aim direction is re-derived each frame from the average launch
 * position toward that first target, and damage ticks fall on fixed time steps, each hitting every
 * current target once per shot. Ending spawns an end effect at each beam, and cleanup destroys the
 * beams and forgets the launch points, so OnStartCast must run before OnStartExecute or no beams
 * are spawned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CAbilityFireBeam : CAbility
{
    /// <summary>
    /// Time of the next damage tick on the Time.time clock; advanced by DamageInterval after each
    /// tick.
    /// </summary>
    private float mNextDamageTime;
    /// <summary>
    /// Target captured at execute start; the aim keeps following it even though each damage tick
    /// re-queries targets.
    /// </summary>
    private ISimTargetable mInitialAimTarget;
    private List<GameObject> mBeamObjects = new List<GameObject>();
    private List<CLaunchPointInfo> mLaunchPoints = new List<CLaunchPointInfo>();
    /// <summary>
    /// Shot count read from the owner's stat at cast start; it sets how many launch points are used
    /// and how many times each target is hit per tick.
    /// </summary>
    private int mNumShots = 1;
    /// <summary>
    /// Last computed aim direction; it keeps its value while the aim target cannot be targeted.
    /// </summary>
    private Vector3 mAimDirection = Vector3.forward;

    public CAbilityFireBeam(CAbilityProto proto, CAbilityElement ownerElement)
        : base(proto, ownerElement)
    {
    }

    public CAbilityFireBeamProto GetProto()
    {
        return mProto as CAbilityFireBeamProto;
    }

    protected override void OnStartCast()
    {
        // The stat value is truncated, so 2.7 gives 2 shots.
        mNumShots = (int)OwnerEntity.StatElement.GetStatValue<CStatNumShots>();

        // Each iteration takes the owner's current launch point and then cycles, so two shots over
        // launch points A and B use A and then B.
        for (int index = 0; index < mNumShots; ++index)
        {
            CLaunchPointInfo lpInfo = OwnerEntity.GetCurrentLaunchPoint();
            Transform lp = lpInfo.LaunchOrigin;
            GameObject cpObject = TrashMan.spawn(CResourceCache.Load(GetProto().CastPrefabName) as GameObject, lp.position, lp.rotation);
            // Parenting keeps the cast effect on the launch point as the owner moves.
            cpObject.transform.parent = lp;
            mLaunchPoints.Add(lpInfo);

            OwnerEntity.CycleLaunchPoint();
        }

        base.OnStartCast();
    }

    private void UpdateAimDirection()
    {
        if (mInitialAimTarget == null || !mInitialAimTarget.CanBeTargeted())
        {
            return;
        }

        Vector3 startPos = ComputeAveragedLaunchPosition();
        Vector3 endPos = mInitialAimTarget.GetPosition();

        // Project the target direction so it's on our horizontal plane of aim.
        float heightDiff = startPos.y - OwnerEntity.GetPosition().y;
        // Example: with the owner at y 3, the average launch height at y 5 and the target at y 3,
        // endPos.y becomes 5, so the beam aims level.
        endPos.y += heightDiff;

        mAimDirection = endPos - startPos;
        mAimDirection.Normalize();
    }

    private Vector3 ComputeAveragedLaunchPosition()
    {
        Vector3 retVal = Vector3.zero;

        for (int index = 0; index < mLaunchPoints.Count; ++index)
        {
            if (mLaunchPoints[index].LaunchOrigin == null)
            {   // A broken launch point (see OnStartExecute) is replaced by the owner's current one.
                mLaunchPoints[index] = OwnerEntity.GetCurrentLaunchPoint();
                OwnerEntity.CycleLaunchPoint();
            }
            // Dividing each position by the count sums to the mean, so launch points at x 0 and x
            // 2 give x 1; with no launch points the result stays Vector3.zero.
            retVal += (mLaunchPoints[index].LaunchOrigin.position / mLaunchPoints.Count);
        }

        return retVal;
    }

    protected override void OnStartExecute()
    {
        GetTargets(true);
        // With no usable first target the ability finishes without spawning any beam.
        if (mTargets.Count == 0 || !mTargets[0].CanBeTargeted())
        {
            Finish();
            return;
        }

        mInitialAimTarget = mTargets[0];
        // The aim is computed before the loop so each beam spawns already facing the target.
        UpdateAimDirection();

        for (int index = 0; index < mLaunchPoints.Count; ++index)
        {
            CLaunchPointInfo lpInfo = mLaunchPoints[index];
            Transform lp = lpInfo.LaunchOrigin;
            if (lp == null)
            {   // The launch point must have broken at some point. (Can happen if an aerial takes damage
                // while "firing".)
                lpInfo = OwnerEntity.GetCurrentLaunchPoint();
                lp = lpInfo.LaunchOrigin;
                // The replacement is used for this beam only; the stored entry keeps its broken
                // value until ComputeAveragedLaunchPosition replaces it.
                OwnerEntity.CycleLaunchPoint();
            }

            GameObject beamObject = TrashMan.spawn(CResourceCache.Load(GetProto().BeamPrefabName) as GameObject, lp.position, Quaternion.LookRotation(mAimDirection));
            // Parented to the launch point so the beam moves with it.
            beamObject.transform.parent = lp;
            mBeamObjects.Add(beamObject);
            OwnerEntity.ObjectLink.OnLaunched(lpInfo);
            beamObject.BroadcastMessage("SetUpgradeLevel", OwnerEntity.GetUpgradeLevel(), SendMessageOptions.DontRequireReceiver);
        }

        // Starting the clock at the current time makes the first OnExecute deal damage at once.
        mNextDamageTime = Time.time;

        base.OnStartExecute();
    }

    protected override void OnExecute()
    {
        base.OnExecute();

        UpdateAimDirection();

        // With a positive interval the loop catches up on missed ticks: with an interval of 0.25,
        // the next tick due at 10.0 and Time.time at 10.6, ticks run for 10.0, 10.25 and 10.5, and
        // the next is then due at 10.75.
        while (Time.time >= mNextDamageTime)
        {
            DamageAllTargets();
            if (GetProto().DamageInterval <= 0)
            {   // No interval: damage once a frame.
                break;
            }
        }
    }

    protected override void OnEndExecute()
    {
        for (int index = 0; index < mBeamObjects.Count; ++index)
        {
            // End effects are placed at each beam's current spot and are not parented to anything.
            TrashMan.spawn(CResourceCache.Load(GetProto().EndPrefabName) as GameObject, mBeamObjects[index].transform.position, mBeamObjects[index].transform.rotation);
        }

        base.OnEndExecute();
    }

    protected bool DamageAllTargets()
    {
        // Targets are re-queried on each tick, so damage can land on targets other than the aim
        // target.
        GetTargets(false);
        bool bDamagedAtLeastOne = false;

        for (int index = 0; index < mTargets.Count; ++index)
        {
            ISimTargetable target = mTargets[index];
            if (target == null || !target.CanBeTargeted())
            {
                continue;
            }

            ICombatParticipant damageParticipant = target as ICombatParticipant;
            if (damageParticipant == null)
            {
                continue;
            }

            // Each shot applies the combat once, so with three shots every target is hit three
            // times per tick.
            for (int shotIndex = 0; shotIndex < mNumShots; ++shotIndex)
            {
                mCombat.Apply(damageParticipant);
            }

            bDamagedAtLeastOne = true;
        }

        // Advancing from the scheduled time rather than from the current time keeps ticks evenly
        // spaced.
        mNextDamageTime += GetProto().DamageInterval;
        return bDamagedAtLeastOne;
    }

    protected override void OnCleanup()
    {
        for (int index = 0; index < mBeamObjects.Count; ++index)
        {
            UnityEngine.Object.Destroy(mBeamObjects[index]);
        }
        // Clearing both lists makes the next cast start with no leftover beams or launch points.
        mBeamObjects.Clear();

        mLaunchPoints.Clear();
        base.OnCleanup();
    }

    public override Vector3 GetPosition()
    {
        // Before cast and after cleanup the list is empty, so the owner's own position is used.
        if (mLaunchPoints.Count > 0)
        {
            return ComputeAveragedLaunchPosition();
        }

        return OwnerEntity.GetPosition();
    }

    public override Vector3 GetForwardVector()
    {
        // The ability's forward is the beam's aim direction, not the owner's facing.
        return mAimDirection;
    }
}

[Serializable]
public class CAbilityFireBeamProto : CAbilityProto
{
    public CAbilityFireBeamProto() { }

    public string CastPrefabName { get; set; }
    public string BeamPrefabName { get; set; }
    public string EndPrefabName { get; set; }
    public float DamageInterval { get; set; }

    public override CAbility Create(CAbilityElement ownerElement)
    {
        return new CAbilityFireBeam(this, ownerElement);
    }

    public override void Preload()
    {
        // Loads the three named prefabs ahead of use, then the base preload loads the configured
        // ability effects.
        CResourceCache.Load(CastPrefabName);
        CResourceCache.Load(BeamPrefabName);
        CResourceCache.Load(EndPrefabName);

        base.Preload();
    }
}
