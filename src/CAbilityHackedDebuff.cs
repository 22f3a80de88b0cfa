/*
 * Redirects a hacked creep for the ability's run. Its controller heads back toward the creep's
 * original spawner in the center lane, its model is rescaled, and its speed stat is multiplied
 * through a calculate delegate. On each execute, ground targets from its own target finder take
 * the ability's combat and are thrown upward, with a single impact sound if any were hit. Cleanup
 * removes the delegate and restores the scale, lane and controller override, so everything
 * OnStartExecute changes is undone there.
 */
using DarkTonic.MasterAudio;
using System;
using UnityEngine;

public class CAbilityHackedDebuff : CAbility
{
    private CCreepController mOwnerController;
    private eRoadLane mOriginalLane;
    private CTargetFinder mThrowTargetFinder;

    public CAbilityHackedDebuff(CAbilityHackedDebuffProto proto, CAbilityElement ownerElement)
        :base(proto, ownerElement)
    {
        // The finder is built once per instance around the owner entity.
        mThrowTargetFinder = GetProto().ThrowTargetFinder.Create(OwnerEntity);
    }

    public CAbilityHackedDebuffProto GetProto()
    {
        return mProto as CAbilityHackedDebuffProto;
    }

    protected override void OnStartExecute()
    {
        // This ability expects the owner's controller to be a CCreepController.
        mOwnerController = OwnerEntity.Controller as CCreepController;
        mOwnerController.OverrideTurningDeceleration = true;
        mOwnerController.OverrideGoalPosition(mOwnerController.OriginalSpawner.transform.position);
        // The lane is saved before it is changed so OnCleanup can restore it.
        mOriginalLane = mOwnerController.Lane;
        mOwnerController.SetLane(eRoadLane.Center);
        OwnerEntity.ObjectLink.transform.localScale = Vector3.one * GetProto().HackedVisualScaleMultiplier;

        CStatSpeed speedStat = OwnerEntity.StatElement.GetStat<CStatSpeed>();
        if (speedStat != null)
        {
            speedStat.Reset();
        }
        // The delegate stays registered until OnCleanup removes it, so the multiplier applies for
        // the whole run.
        OwnerEntity.StatElement.AddCalculateDelegate(typeof(CStatSpeedProto), OnCalculateSpeed);

        base.OnStartExecute();
    }

    protected override void OnExecute()
    {
        // Targets are rebuilt from the finder on every execute rather than kept between calls.
        mTargets.Clear();
        mThrowTargetFinder.AddTargets(ref mTargets);
        bool bDamaged = false;
        for (int index = 0; index < mTargets.Count; ++index)
        {
            CEntity targetEntity = mTargets[index] as CEntity;
            if (targetEntity.IsAirborne())
            {   // Can't damage or throw aerials since we start on the ground.
                continue;
            }

            mCombat.Apply(targetEntity);
            // Each hit target is thrown straight up, with ThrowStrength as the magnitude.
            targetEntity.Throw(Vector3.up * GetProto().ThrowStrength, false);
            bDamaged = true;
        }

        if (bDamaged)
        {
            // One impact sound plays per execute, however many targets were hit.
            MasterAudio.PlaySound3DAtVector3AndForget("vehicle impact vehicle", OwnerEntity.GetPosition());
        }

        base.OnExecute();
    }

    protected override void OnCleanup()
    {
        OwnerEntity.StatElement.RemoveCalculateDelegate(typeof(CStatSpeedProto), OnCalculateSpeed);

        // Put everything back to normal.
        OwnerEntity.ObjectLink.transform.localScale = Vector3.one;
        mOwnerController.OverrideTurningDeceleration = false;
        mOwnerController.SetLane(mOriginalLane);
        mOwnerController.ClearOverride();

        base.OnCleanup();
    }

    private void OnCalculateSpeed(Type statProtoType, ref float multiplier)
    {
        if (statProtoType == typeof(CStatSpeedProto)) 
        {
            // Example: an incoming multiplier of 1 with HackedSpeedMultiplier 0.5 leaves 0.5,
            // halving speed; other stat types pass through unchanged.
            multiplier *= GetProto().HackedSpeedMultiplier;
        }
    }
}

[Serializable]
public class CAbilityHackedDebuffProto : CAbilityProto
{
    public CAbilityHackedDebuffProto() { }

    public float HackedSpeedMultiplier { get; set; }
    public float HackedVisualScaleMultiplier { get; set; }
    public float ThrowStrength { get; set; }
    public CTargetFinderProto ThrowTargetFinder { get; set; }

    public override CAbility Create(CAbilityElement ownerElement)
    {
        return new CAbilityHackedDebuff(this, ownerElement);
    }
}
