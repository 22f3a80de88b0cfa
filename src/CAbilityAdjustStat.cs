/*
 * Temporarily modifies stats on the targets it finds. When execution starts, it registers
 * OnAdjustStat as a calculation delegate on each target's root stat element for every stat type
 * listed in the proto; OnCleanup unregisters it from the same mTargets list when the ability
 * finishes or is canceled. While registered, OnAdjustStat adds to or multiplies the multiplier
 * passed in for matching stat types. An optional effect prefab is attached to each target for the
 * ability's Duration.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class CAbilityAdjustStat : CAbility
{
    public CAbilityAdjustStat(CAbilityAdjustStatProto proto, CAbilityElement ownerElement)
        : base(proto, ownerElement)
    {
    }

    public new CAbilityAdjustStatProto GetProto()
    {
        return mProto as CAbilityAdjustStatProto;
    }

    

    protected override void OnStartExecute()
    {
        // Runs before base.OnStartExecute. With no targets, Finish returns to Idle before the
        // cooldown restarts or any execute sounds or effects play.
        GetTargets();
        if (mTargets.Count == 0)
        {
            Finish();
            return;
        }
        for (int i = 0; i < mTargets.Count; ++i)
        {

            DelegateHelper(mTargets[i], true);
        }

        string fx = GetProto().AdjustFXPrefab;

        if (!string.IsNullOrEmpty(fx))
        {
            for (int i = 0; i < mTargets.Count; ++i)
            {
                // Spawns one effect per target at the target's origin, and releases it after
                // Duration whether or not the ability ends sooner.
                GameObject obj = TrashMan.spawn(CResourceCache.Load(fx) as GameObject);
                obj.transform.parent = mTargets[i].GetGameObject().transform;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.identity;
                TrashMan.despawnAfterDelay(obj, GetProto().Duration);

            }
        }


        base.OnStartExecute();
    }

    protected override void OnCleanup()
    {
        for (int i = 0; i < mTargets.Count; ++i)
        {
            DelegateHelper(mTargets[i], false);
        }
        base.OnCleanup();
    }

    void DelegateHelper(ISimTargetable target, bool add)
    {
        // Non-CEntity targets are skipped with a warning, so they receive no adjustment and need
        // no removal.
        CEntity targetEntity = target as CEntity;
        if (targetEntity == null)
        {
            CLog.Warn("ISimTargetable is not CEntity");
            return;
        }
        // Uses the root parent's stats, so adjustments land on the top-level entity.
        CStatElement statElement = targetEntity.GetRootParent().StatElement;

        foreach (CStatProto proto in GetProto().StatsToAdjust)
        {
            if (add)
            {
                statElement.AddCalculateDelegate(proto.GetType(), OnAdjustStat);
            }
            else
            {
                statElement.RemoveCalculateDelegate(proto.GetType(), OnAdjustStat);
            }
        }
    }
	
    void OnAdjustStat(System.Type statProtoType, ref float multiplier)
    {
        List<CStatProto> statProtoList = GetProto().StatsToAdjust;
        for (int i = 0; i < statProtoList.Count; ++i )
        {
            if (statProtoList[i].GetType() == statProtoType)
            {                
                // Several entries of the same stat type are all applied, in list order.
                float statValue = statProtoList[i].BaseValue;
                switch (statProtoList[i].Operator)
                {
                    case eStatApplyOperator.Add:
                        multiplier += statValue;
                        break;
                    case eStatApplyOperator.Multiply:
                        multiplier *= statValue;
                        // With a Multiply value of 1.5, an incoming 0.5 becomes 0.75 and is raised
                        // to 1.5. With a value of 0.8, an incoming 2 becomes 1.6 and is lowered to
                        // 0.8. A value of exactly 1 is never clamped.
                        if (GetProto().SafeMultiplyAdjust)
                        {
                            //If we are an upgrade, incase of bugs stomping the multiplier down ensure we cannot go lower than our multiplier.
                            //If we are a penalty, incase of bugs boosting the multiplier up ensure we cannot go higher than our multiplier.
                            if ((statValue > 1f && multiplier < statValue) || (statValue < 1f && multiplier > statValue))
                            {
                                multiplier = statValue;
                            }
                        }
                        break;
                }
            }
        }
    }
};

[System.Serializable]
public class CAbilityAdjustStatProto : CAbilityProto
{
    public CAbilityAdjustStatProto() 
    {
       
    }
    /// <summary>
    /// Each list entry is serialized as a Stat XML element.
    /// </summary>
    [XmlArrayItem("Stat")]
    public List<CStatProto> StatsToAdjust { get; set; }
    public string AdjustFXPrefab { get; set; }
    public bool SafeMultiplyAdjust { get; set; }

    public override CAbility Create(CAbilityElement ownerElement)
    {
        return new CAbilityAdjustStat(this, ownerElement);
    }

    public override void Preload()
    {
        // Loads the effect prefab ahead of time so the first spawn does not wait on a load.
        CResourceCache.Load(AdjustFXPrefab);
        base.Preload();
    }
};
