/*
 * Drives a drone that hacks targets. It follows the first target to a point four units above it
 * and hacks for 1.2 seconds. It then applies a stun or debuff ability to the remaining targets,
 * flies up and away, and dies. eHackStage holds the progress, and FollowResult, the callback given
 * to every follow and move order, advances it. Losing the target while pursuing or hacking sends
 * the drone back to where it started, and arriving there cancels the ability. Beam and status
 * effects share one list so every exit path can despawn them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CAbilityHackCreep : CAbility
{
    /// <summary>
    /// Position at execute start, used as the return point if the target is lost.
    /// </summary>
    private Vector3 mOriginalPosition;
    /// <summary>
    /// Stun and debuff protos are looked up by name once per instance; CompleteHack creates a fresh
    /// ability from one of them for each target.
    /// </summary>
    private CAbilityProto mHackedDebuffAbilityProto;
    private CAbilityProto mHackedBossStunAbilityProto;
    private CAbilityProto mHackedAerialStunAbilityProto;
    /// <summary>
    /// SimTime at which CompleteHack runs while in the Hacking stage.
    /// </summary>
    private float mHackEndTime;
    private eHackStage mHackStage;
    private GameObject mHackingBeamPrefab;
    private GameObject mHackingInProgressEffectPrefab;
    private List<GameObject> mEffectObjects = new List<GameObject>();

    public CAbilityHackCreep(CAbilityHackCreepProto proto, CAbilityElement ownerElement)
        :base(proto, ownerElement)
    {
        mHackedDebuffAbilityProto = CGame.GameDB.GetProto<CAbilityProto>("HackedDebuff");
        mHackedBossStunAbilityProto = CGame.GameDB.GetProto<CAbilityProto>("HackedBossStun");
        mHackedAerialStunAbilityProto = CGame.GameDB.GetProto<CAbilityProto>("HackedAerialStun");
        mHackingBeamPrefab = CResourceCache.Load("Prefabs/FX/FX hacking beam") as GameObject;
        mHackingInProgressEffectPrefab = CResourceCache.Load("Prefabs/FX/FX being hacked") as GameObject;
    }

    public CAbilityHackCreepProto GetProto()
    {
        return mProto as CAbilityHackCreepProto;
    }

    protected override void OnStartExecute()
    {
        GetTargets(false);
        // Without targets the ability ends before the drone moves.
        if (mTargets.Count == 0)
        {
            Finish();
            return;
        }

        // Clears any effects left over from a previous run.
        DestroyEffectObjects();

        mOriginalPosition = OwnerEntity.GetPosition();
        mHackEndTime = 0;
        mHackStage = eHackStage.Pursuing;

        CEntity targetEntity = mTargets[0] as CEntity;
        // Only the first target, the one being followed, is marked; StartHacking clears the mark
        // on all targets.
        targetEntity.SetFlag(eEntityFlag.TargetedForHacking, true);

        // The offset puts the drone four units above the target, and FollowResult receives the
        // arrival outcome.
        OwnerEntity.Controller.FollowEntity(targetEntity, Vector3.up * 4, FollowResult);

        base.OnStartExecute();
    }

    protected override void OnExecute()
    {
        // Completion is polled here, so it happens on the first execute after the 1.2 seconds have
        // passed.
        if (mHackStage == eHackStage.Hacking && SimTime.time >= mHackEndTime)
        {
            CompleteHack();
        }
        base.OnExecute();
    }

    private void FollowResult(bool reachedTarget)
    {
        // A failed move in the Leaving or Returning stage changes nothing.
        if (reachedTarget)
        {
            if (mHackStage == eHackStage.Pursuing)
            {
                StartHacking();
            }
            else if (mHackStage == eHackStage.Leaving)
            {
                Finish();
            }
            else if (mHackStage == eHackStage.Returning)
            {
                // The stage is Returning here, so OnEndExecute does not kill the drone, and Cancel
                // reports the drone as returned to the player.
                Cancel();
            }
        }
        else if (mHackStage == eHackStage.Pursuing || mHackStage == eHackStage.Hacking)
        {
            // We lost track of our target before we could get there.
            // Set course for back to whence we came.
            mHackStage = eHackStage.Returning;
            DestroyEffectObjects();
            OwnerEntity.Controller.MoveTo(mOriginalPosition, FollowResult);
        }
    }

    private void StartHacking()
    {
        mHackStage = eHackStage.Hacking;
        // The hack lasts a fixed 1.2 seconds of SimTime.
        mHackEndTime = SimTime.time + 1.2f;

        for (int index = 0; index < mTargets.Count; ++index)
        {
            CEntity targetEntity = mTargets[index] as CEntity;
            if (targetEntity == null)
            {
                continue;
            }

            // The pending mark is cleared on every target, whether it can be hacked or not.
            targetEntity.SetFlag(eEntityFlag.TargetedForHacking, false);
            if (!targetEntity.CanBeHacked())
            {
                // Skipped targets leave the list, so CompleteHack neither debuffs them nor clears their flags.
                mTargets.RemoveAt(index--);
                continue;
            }

            // Non-boss targets cannot be hurt or targeted during the hack, while bosses keep their
            // flags; CompleteHack or Cancel lifts these flags again.
            if (!targetEntity.IsFlagSet(eEntityFlag.Boss)) 
            {
                targetEntity.SetFlag(eEntityFlag.Immortal, true);
                targetEntity.SetFlag(eEntityFlag.Untargetable, true);
            }

            GameObject beamObject = TrashMan.spawn(mHackingBeamPrefab, OwnerEntity.GetPosition(), Quaternion.identity);
            // The beam is parented to the drone and its end point follows the target's transform,
            // so it stretches between the two as either moves.
            beamObject.transform.parent = OwnerEntity.GetGameObject().transform;
            BeamFX scanBeam = beamObject.GetComponent<BeamFX>();
            scanBeam.EndPointTransform = targetEntity.GetGameObject().transform;
            mEffectObjects.Add(beamObject);

            GameObject statusObject = TrashMan.spawn(mHackingInProgressEffectPrefab, targetEntity.GetPosition(), Quaternion.identity);
            statusObject.transform.parent = targetEntity.GetGameObject().transform;
            mEffectObjects.Add(statusObject);
        }
    }

    private void CompleteHack()
    {
        // An entity may have been destroyed or unable to be hacked.
        for (int index = 0; index < mTargets.Count; ++index)
        {
            CEntity targetEntity = mTargets[index] as CEntity;
            // Dead targets are skipped and get no debuff.
            if (targetEntity == null || targetEntity.Dead)
            {
                continue;
            }

            if (!targetEntity.IsFlagSet(eEntityFlag.Boss)) 
            {
                targetEntity.SetFlag(eEntityFlag.Immortal, false);
                targetEntity.SetFlag(eEntityFlag.Untargetable, false);
            }

            CAbility debuff;
            // Air is checked first, so an airborne boss gets the aerial stun.
            if (targetEntity.GetMoveType() == eEntityMoveType.Air)
            {
                debuff = mHackedAerialStunAbilityProto.Create(targetEntity.AbilityElement);
            }
            else if(targetEntity.IsFlagSet(eEntityFlag.Boss))
            {
                debuff = mHackedBossStunAbilityProto.Create(targetEntity.AbilityElement);
            }
            else
            {
                debuff = mHackedDebuffAbilityProto.Create(targetEntity.AbilityElement);
            }
            // The debuff carries the drone's combat as its source.
            debuff.SourceCombat = mCombat;
            debuff.Activate();
        }
        DestroyEffectObjects();

        mHackStage = eHackStage.Leaving;
        // The exit point is 20 units up and 10 units ahead; reaching it calls FollowResult in the
        // Leaving stage, which finishes the ability.
        OwnerEntity.Controller.MoveTo(OwnerEntity.GetPosition() + Vector3.up * 20 + OwnerEntity.GetForwardVector() * 10, FollowResult);
    }

    protected override void OnEndExecute()
    {
        // Only a completed hack that was not canceled ends in the drone's death; a drone that got
        // back home survives.
        if (mHackStage == eHackStage.Leaving && !mCanceled)
        {
            OwnerEntity.Die();
        }

        base.OnEndExecute();
    }

    protected override void Reset()
    {
        // Infinity keeps the completion check in OnExecute from passing until StartHacking sets a
        // real end time.
        mHackEndTime = float.PositiveInfinity;
        mHackStage = eHackStage.Pursuing;
        base.Reset();
    }

    public override void Cancel()
    {
        DestroyEffectObjects();
        if (IsRunning)
        {
            // Any running hack that is canceled reports the drone back to the player, including
            // one in the Leaving stage.
            CGame.Instance.Player.DroneReturned();
            // A hack cut short before CompleteHack gives its targets back their flags.
            for (int index = 0; index < mTargets.Count && mHackStage != eHackStage.Leaving; ++index)
            {
                CEntity targetEntity = mTargets[index] as CEntity;
                if (targetEntity != null)
                {
                    targetEntity.SetFlag(eEntityFlag.TargetedForHacking, false);
                    if (!targetEntity.IsFlagSet(eEntityFlag.Boss))
                    {
                        targetEntity.SetFlag(eEntityFlag.Immortal, false);
                        targetEntity.SetFlag(eEntityFlag.Untargetable, false);
                    }
                }
            }
        }
        base.Cancel();
    }

    private void DestroyEffectObjects()
    {
        for (int index = 0; index < mEffectObjects.Count; ++index)
        {
            // Effects are returned to the TrashMan pool rather than destroyed.
            TrashMan.despawn(mEffectObjects[index]);
        }
        mEffectObjects.Clear();
    }
}

[Serializable]
public class CAbilityHackCreepProto : CAbilityProto
{
    public CAbilityHackCreepProto() { }

    public string StunFXPrefab { get; set; }

    public override CAbility Create(CAbilityElement ownerElement)
    {
        return new CAbilityHackCreep(this, ownerElement);
    }
}
