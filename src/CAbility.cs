/*
 * Runs one ability through an Idle, Casting and Executing state machine driven by OnUpdate, with
 * the cooldown counted down on every update whatever the state. Activate checks CanActivate, then
 * enters Casting when the proto has a cast time or goes straight to Executing. SetState fires the
 * end hook of the old state and the start hook of the new one, and these hooks play sounds, spawn
 * effects, build the combat payload and restart the cooldown. Executing ends through Finish when
 * Duration elapses, or through Cancel; both return to Idle and run OnCleanup and Reset. Targets
 * come from proto-defined finders, and focus queries are cached once per update.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class CAbility : ISimTargeter{
    /// <summary>
    /// Registers itself with the owner element first, then builds one finder per proto target
    /// finder and its own stat element. The owner's cooldown-rate stat may be absent, and then
    /// GetCooldownRate falls back to 1.
    /// </summary>
    public CAbility(CAbilityProto proto, CAbilityElement ownerElement)
    {
        mProto = proto;
        mOwnerElement = ownerElement;
        ownerElement.AddAbility(this);
        for (int i = 0; i < proto.TargetFinders.Count; ++i)
        {
            mTargetFinders.Add(proto.TargetFinders[i].Create(this));
        }
        mStatElement = proto.StatElementProto.Create(OwnerEntity) as CStatElement;
        CooldownRemaining = proto.InitialCooldown;
        mCooldownStat = OwnerEntity.StatElement.GetStatByProto<CStatCooldownRateProto>() as CStatCooldownRate;
        ConfigureForPerf();
        Reset();
    }

    protected CAbilityProto mProto;
    protected CAbilityElement mOwnerElement;
    protected CStatElement mStatElement;

    public CAbilityElement OwnerElement { get { return mOwnerElement; } }
    public CEntity OwnerEntity { get { return mOwnerElement.OwnerEntity; } }

    public eAbilityState State { get; protected set; }
    public bool IsRunning { get { return (State == eAbilityState.Casting || State == eAbilityState.Executing); } }
    public float CooldownRemaining { get; protected set; }
    public float CastTimeRemaining { get; protected set; }

    float mElapsed = 0;

    PlaySoundResult mCastingSoundLoop;
    PlaySoundResult mExecutingSoundLoop;

    GameObject mCastingEffectObject;
    GameObject mExecutingEffectObject;

    protected CCombat mCombat;
    protected int mIterations;

    CStatCooldownRate mCooldownStat;

    public CCombat SourceCombat { get; set; }
    public bool Destroy { get; protected set; }


    /// <summary>
    /// Shared by all abilities: a counter that hands each new ability the next of six update
    /// buckets, so auto-activation checks are spread over frames instead of all landing on one.
    /// </summary>
    static uint mOverallAutoActivateBuckets = 0;
    static uint mAutoActivateFrameInterval = 6;
    uint mAutoActivateBucket = 0;
    bool mCachedFocusTargetsThisUpdate = false;

    /// <summary>
    /// Gives this ability bucket (previous count + 1) mod 6: the first ability constructed gets 1,
    /// the fifth gets 5, the sixth gets 0 and the seventh gets 1 again.
    /// </summary>
    void ConfigureForPerf()
    {
        ++mOverallAutoActivateBuckets;
        mOverallAutoActivateBuckets %= mAutoActivateFrameInterval;
        mAutoActivateBucket = mOverallAutoActivateBuckets;
    }
    /// <summary>
    /// Does not clear cooldown, iterations or Destroy, so those carry over from one use to the
    /// next.
    /// </summary>
    protected virtual void Reset()
    {
        SetState(eAbilityState.Idle);
        mElapsed = 0;
    }

    protected virtual void OnCleanup()
    {

    }

    public CAbilityProto GetProto()
    {
        return mProto;
    }

    protected List<ISimTargetable> mTargets = new List<ISimTargetable>();
    protected List<CTargetFinder> mTargetFinders = new List<CTargetFinder>();

    /// <summary>
    /// Fills the shared mTargets list from the finders whose Focus flag matches the request. A
    /// focus request with no focus finders falls back to the non-focus finders, and its result is
    /// cached until the next OnUpdate clears the flag. Both modes write into the same list, so a
    /// list returned earlier changes on the next call.
    /// </summary>
    protected List<ISimTargetable> GetTargets(bool focus = false)
    {
        if (focus && mCachedFocusTargetsThisUpdate)
            return mTargets;

        mTargets.Clear();
        bool detectedFocusTargetFinder = false;
        for (int i = 0; i < mTargetFinders.Count; ++i)
        {
            if (mTargetFinders[i].Proto.Focus == focus)
            {
                detectedFocusTargetFinder = true;
                mTargetFinders[i].AddTargets(ref mTargets);
            }
        }

        // The recursive call refills mTargets itself, and its return value is that same list.
        if (focus && !detectedFocusTargetFinder)
            GetTargets(false);

        if (focus)
            mCachedFocusTargetsThisUpdate = true;

        return mTargets;
    }

    public virtual void OnUpdate()
    {
        // Cleared first so that the focus targets used by this update's activation check are
        // gathered fresh.
        mCachedFocusTargetsThisUpdate = false;

        // Cooldown ticks before the state switch, so an Idle ability can activate on the same
        // update in which its cooldown reaches zero.
        UpdateCooldown();
        switch (State)
        {
            case eAbilityState.Idle:
                if (CanAutoActivate())
                    Activate();
                break;
            case eAbilityState.Casting:
                OnCast();
                break;
            case eAbilityState.Executing:
                OnExecute();
                break;
        }
    }

    public virtual void OnFixedUpdate()
    {

    }

    void UpdateCooldown()
    {
        // Scaled by the cooldown-rate stat: at rate 2 and a step of 0.1, cooldown drops by 0.2. It
        // keeps falling below zero while idle, because CanActivate only tests for a positive
        // value.
        CooldownRemaining -= SimTime.deltaTime * GetCooldownRate();
    }

    float GetCooldownRate()
    {
        float rate = 1;
        if (mCooldownStat != null)
            rate = mCooldownStat;

        return rate;
    }

    protected virtual void OnCast()
    {
        CastTimeRemaining -= SimTime.deltaTime;
        // Any overshoot past zero is not carried into execution, since mElapsed starts from zero.
        if (CastTimeRemaining <= 0)
        {
            SetState(eAbilityState.Executing);
        }
    }

    protected virtual void OnExecute()
    {
        mElapsed += SimTime.deltaTime;
        // A Duration of zero or less never finishes here; such an ability stays Executing until
        // Finish or Cancel is called from elsewhere, such as a subclass.
        if (GetProto().Duration > 0 && mElapsed >= GetProto().Duration)
        {
            Finish();
        }
    }

    /// <summary>
    /// Plays every configured sound for a state and phase at the owner's transform. An entry with
    /// an empty name ends the loop and returns null at once, so later entries are skipped. Only
    /// Loop-phase sounds keep a handle, and only the last one is returned.
    /// </summary>
    PlaySoundResult PlayAbilitySounds(eAbilityState state, eAbilityStatePhase phase)
    {
        List<CAbilitySoundInfo> soundInfoList = GetProto().GetSoundInfos(state, phase);
        PlaySoundResult phaseSound = null;
        for (int i = 0; i < soundInfoList.Count; ++i)
        {
            if(string.IsNullOrEmpty(soundInfoList[i].SoundName))
            {
                return null;
            }
            else if(phase == eAbilityStatePhase.Loop)
            {
                if (phaseSound != null)
                    CLog.Warn("NYI: tracking of multiple looping sounds for a given state + phase combo");
                phaseSound = MasterAudio.PlaySound3DFollowTransform(soundInfoList[i].SoundName, OwnerEntity.ObjectLink.transform);
            }
            else
            {
                MasterAudio.PlaySound3DFollowTransformAndForget(soundInfoList[i].SoundName, OwnerEntity.ObjectLink.transform);
            }
        }
        return phaseSound;
    }
    /// <summary>
    /// Resolves the prefab through the owner proto's mapping first and falls back to the effect
    /// name; it returns null when neither resolves or the load fails. The effect spawns at the
    /// owner, or at the current launch point when requested, and is parented unless SpawnDetached
    /// is set. Only Loop-phase effects are returned, so only they can be despawned when the state
    /// ends.
    /// </summary>
    GameObject SpawnAbilityEffect(eAbilityState state, eAbilityStatePhase phase)
    {
        if (OwnerEntity == null)
            return null;

        CAbilityFXInfo effFX = GetProto().GetEffectInfo(state, phase);
        if (effFX == null)
            return null;

        string prefabName = string.Empty;
        if (!string.IsNullOrEmpty(effFX.PrefabMapping))
        {
            prefabName = OwnerEntity.GetProto().GetPrefabNameForMapping(effFX.PrefabMapping);
        }
        if (string.IsNullOrEmpty(prefabName))
            prefabName = effFX.EffectName;

        if (string.IsNullOrEmpty(prefabName))
            return null;

        GameObject effPrefab = CResourceCache.Load(prefabName) as GameObject;
        if (effPrefab == null)
        {
            CLog.Error("couldn't load prefab for {0}", prefabName);
            return null;
        }

        Vector3 spawnPos = OwnerEntity.GetPosition();
        Quaternion spawnRot = effPrefab.transform.rotation;

        if (effFX.UseLaunchPoint)
        {
            CLaunchPointInfo launchPoint = OwnerEntity.GetCurrentLaunchPoint();
            if (launchPoint != null)
            {
                spawnPos = launchPoint.LaunchOrigin.position;
                spawnRot = launchPoint.LaunchOrigin.rotation;
            }
        }

        GameObject effect = TrashMan.spawn(effPrefab, spawnPos, spawnRot);
        if (!effFX.SpawnDetached)
        {
            if (effFX.UseLaunchPoint)
            {
                CLaunchPointInfo launchPoint = OwnerEntity.GetCurrentLaunchPoint();
                if (launchPoint != null)
                    effect.transform.parent = launchPoint.LaunchOrigin;
            }
            else
            {
                GameObject parent = OwnerEntity.GetGameObject();
                if (parent != null)
                {
                    effect.transform.parent = parent.transform;
                    // When parented to the owner, the effect takes the owner's rotation rather
                    // than the prefab's.
                    effect.transform.localRotation = Quaternion.identity;
                }
            }
        }

        if (phase == eAbilityStatePhase.Loop)
        {
            return effect;
        }

        return null;
    }
    void StopAbilitySound(PlaySoundResult soundResult)
    {
        if (soundResult != null)
        {
            soundResult.ActingVariation.Stop();
            soundResult = null;
        }
    }
    /// <summary>
    /// The Begin phase plays once. The Loop handles are kept so that OnEndCast can stop them.
    /// </summary>
    protected virtual void OnStartCast()
    {
        CastTimeRemaining = GetProto().CastTime;
        PlayAbilitySounds(eAbilityState.Casting, eAbilityStatePhase.Begin);
        mCastingSoundLoop = PlayAbilitySounds(eAbilityState.Casting, eAbilityStatePhase.Loop);
        SpawnAbilityEffect(eAbilityState.Casting, eAbilityStatePhase.Begin);
        mCastingEffectObject = SpawnAbilityEffect(eAbilityState.Casting, eAbilityStatePhase.Loop);
    }

    protected virtual void OnEndCast()
    {
        StopAbilitySound(mCastingSoundLoop);
        PlayAbilitySounds(eAbilityState.Casting, eAbilityStatePhase.End);
        if (mCastingEffectObject != null)
            TrashMan.despawn(mCastingEffectObject);
        SpawnAbilityEffect(eAbilityState.Casting, eAbilityStatePhase.End);
    }

    protected virtual void OnStartExecute()
    {
        // Cooldown restarts when execution begins, not when it ends, so a long Duration overlaps
        // the cooldown.
        CooldownRemaining = GetProto().Cooldown;
        PlayAbilitySounds(eAbilityState.Executing, eAbilityStatePhase.Begin);
        mExecutingSoundLoop = PlayAbilitySounds(eAbilityState.Executing, eAbilityStatePhase.Loop);
        SpawnAbilityEffect(eAbilityState.Executing, eAbilityStatePhase.Begin);
        mExecutingEffectObject = SpawnAbilityEffect(eAbilityState.Executing, eAbilityStatePhase.Loop);
    }

    protected virtual void OnEndExecute()
    {
        StopAbilitySound(mExecutingSoundLoop);
        PlayAbilitySounds(eAbilityState.Executing, eAbilityStatePhase.End);
        if (mExecutingEffectObject != null)
            TrashMan.despawn(mExecutingEffectObject);
        SpawnAbilityEffect(eAbilityState.Executing, eAbilityStatePhase.End);
    }

    /// <summary>
    /// Checks run cheapest first. The target query comes last and, being a focus query, is cached
    /// for the rest of this update.
    /// </summary>
    public bool CanActivate()
    {
        if (CooldownRemaining > 0)
            return false;
        if (State != eAbilityState.Idle)
            return false;

        // Only Default-type abilities are blocked by a stun.
        if(mProto.AbilityType == eAbilityType.Default && OwnerEntity.IsStunned())
            return false;

        if (GetProto().Exclusive && OwnerElement.IsRunningHigherPriorityExclusiveAbility(GetProto().Priority))
            return false;

        List<ISimTargetable> targets = GetTargets(true);
        if (GetProto().RequiresTarget && targets.Count == 0)
            return false;

        if(GetProto().MustFaceTarget)
        {
            // With MustFaceTarget set, an empty target list fails even when RequiresTarget is off.
            // Only the first target is checked, with a 5.0 tolerance passed to IsFacingTarget.
            if (targets.Count == 0 || !OwnerEntity.IsFacingTarget(targets[0], 5.0f))
                return false;
        }

        return true;
    }

    public bool CanAutoActivate()
    {
        // The bucket test comes first, so on five of every six updates no target search is made.
        if (!GameHook.Instance.ShouldBucketUpdate(mAutoActivateFrameInterval, mAutoActivateBucket))
            return false;
        if (!GetProto().Auto)
            return false;
        return CanActivate();
    }

    public bool Activate()
    {
        // If this ability is exclusive, attempt to preempt other exclusive abilities
        if (!CanActivate())
            return false;

        if (GetProto().Exclusive)
            OwnerElement.CancelExclusiveAbilities();
        
        // Returns false if SetState finds the ability already in that state.
        if(GetProto().CastTime > 0)
            return SetState(eAbilityState.Casting);

        return SetState(eAbilityState.Executing);
    }

    /// <summary>
    /// Has effect only while Executing; a call in any other state is ignored.
    /// </summary>
    protected void Finish()
    {
        if (State == eAbilityState.Executing)
        {
            mIterations++;
            // A MaxIterations of zero or less means unlimited uses; otherwise Destroy is raised on
            // the last use.
            if (GetProto().MaxIterations > 0 && mIterations >= GetProto().MaxIterations)
            {
                Destroy = true;
            }
            // Leaving Executing runs OnEndExecute before OnCleanup, so sounds stop and effects
            // despawn first.
            SetState(eAbilityState.Idle);
            OnCleanup();
            Reset();
        }
    }

    /// <summary>
    /// True only while the end hook of the interrupted state runs inside SetState, because entering
    /// Idle clears it before OnCleanup runs.
    /// </summary>
    protected bool mCanceled = false;
    public virtual void Cancel()
    {
        if (State == eAbilityState.Idle)
            return;
        mCanceled = true;
        SetState(eAbilityState.Idle);
        OnCleanup();
        Reset();
    }

    /// <summary>
    /// Returns false and runs no hooks when the state is unchanged. Otherwise the old state's end
    /// hook runs while State still holds the old value, and then the new state's start hook runs
    /// with State already updated.
    /// </summary>
    bool SetState(eAbilityState newState)
    {
        if (State == newState)
            return false;

        switch (State)
        {
            case eAbilityState.Casting:
                OnEndCast();
                break;
            case eAbilityState.Executing:
                OnEndExecute();
                break;
            default:
                break;
        }

        State = newState;

        switch (State)
        {
            case eAbilityState.Idle:
                mCanceled = false;
                break;
            case eAbilityState.Casting:
                OnStartCast();
                break;
            case eAbilityState.Executing:
                // Combat is built before OnStartExecute so that overrides of that hook can use
                // mCombat.
                mCombat = SetupCombat();
                OnStartExecute();
                break;
            default:
                break;
        }

        return true;
    }

    /// <summary>
    /// Starts from SourceCombat when one was assigned, otherwise from the owner entity, then merges
    /// in this ability's own stat element.
    /// </summary>
    protected virtual CCombat SetupCombat()
    {
        CCombat combat;
        if (SourceCombat == null)
            combat = new CCombat(OwnerEntity);
        else
            combat = new CCombat(SourceCombat);

        combat.CombineStats(mStatElement);
        if(GetProto().SuppressDamageEffects)
        {
            combat.SuppressDamageEffects = true;
        }

        return combat;
    }

    public virtual float GetRemainingDuration()
    {
        // Reaches zero or below once Duration has elapsed, and is never positive when Duration is
        // zero or less.
        return GetProto().Duration - mElapsed;
    }

    [System.Diagnostics.Conditional("DEBUG")]
    protected void AbilityLog(string message)
    {
    }

    /// <summary>
    /// The ISimTargeter members below all forward to the owner entity, so target finders see the
    /// ability as standing where its owner stands.
    /// </summary>
    public virtual Vector3 GetPosition()
    {
        return OwnerEntity.GetPosition();
    }

    public virtual Vector3 GetForwardVector()
    {
        return OwnerEntity.GetForwardVector();
    }

    public virtual Vector3 GetUpVector()
    {
        return OwnerEntity.GetUpVector();
    }

    public float GetRange()
    {
        return OwnerEntity.GetRange();
    }

    public void AddCurrentTargets(ref List<ISimTargetable> targets)
    {
        OwnerEntity.AddCurrentTargets(ref targets);
    }

    public int GetTeamID()
    {
        return OwnerEntity.GetTeamID();
    }

    public CElement GetElement<T>() where T : CElementProto
    {
        return OwnerEntity.GetElement<T>();
    }

    public ISimTargetable GetOwner()
    {
        return OwnerEntity;
    }

    public bool IsTower()
    {
        return OwnerEntity.IsTower();
    }    
}
