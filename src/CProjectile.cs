/*
 * Runs a single projectile from spawn to impact. The firer gives it a combat copy, a source and a
 * target. On spawn it caches its speed stat and, if self-propelled, sets its initial velocity.
 * Each update drops a target that can no longer be targeted, steers toward the target and
 * re-applies velocity along the new facing. A hit on the ground or on its target runs the impact
 * abilities, effects and sound, then kills the projectile.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class CProjectile : CEntity
{
    /// <summary>
    /// Cached in OnSpawned and used for both initial and per-update velocity, so it must be set
    /// before OnUpdate runs.
    /// </summary>
    private CStatSpeed      mSpeedStat;
    
    public CProjectile(CProjectileProto proto) : base(proto)
    {
    }

    public CEntity          Source                  { get; protected set; }
    public ISimTargetable   Target                  { get; protected set; }
    public CCombat          Combat                  { get; protected set; }

    /// <summary>
    /// The firer's combat is copied, then this projectile's own stats are merged in, so projectile
    /// stats add to or change the firer's attack without changing the firer's combat.
    /// </summary>
    public void SetBaseCombat(CCombat otherCombat)
    {
        Combat = new CCombat(otherCombat);
        Combat.CombineStats(StatElement);
    }

    public CProjectileProto         GetProto()
    {
        return mProto as CProjectileProto;
    }

    public void                     SetSource(CEntity source)
    {
        Source = source;
    }
    
    public void                     SetTarget(ISimTargetable target)
    {
        Target = target;
    }

    public override void            OnSpawned()
    {
        mSpeedStat = StatElement.GetStat<CStatSpeed>();
        if (GetProto().SelfPropelled)
        {
            SetVelocity(ObjectLink.transform.forward * mSpeedStat);
        }

        base.OnSpawned();
    }
    
    public void                     SetVelocity(Vector3 velocity)
    {
        ObjectLink.GetComponent<Rigidbody>().velocity = velocity;
    }

    public void                     SetAngularVelocity(Vector3 angularVelocity)
    {
        ObjectLink.GetComponent<Rigidbody>().angularVelocity = angularVelocity;
    }

    public override void            OnUpdate()
    {
        // Clearing the target stops homing: with no target, UpdateRotation returns early and the
        // projectile keeps its current heading.
        if (Target != null && !Target.CanBeTargeted())
        {
            Target = null;
        }

        if (!Dead)
        {
            UpdateRotation();
            if (GetProto().SelfPropelled)
            {
                UpdateVelocity();
            }
        }

        base.OnUpdate();
    }

    /// <summary>
    /// A homing rate of zero only orients the projectile along its velocity. Entity targets snap
    /// straight to a computed intercept direction that leads the target's speed and forward vector.
    /// Other targets turn toward their position by at most homingRate degrees per second; for
    /// example, a rate of 180 with a 0.02 s step turns 3.6 degrees.
    /// </summary>
    private void                    UpdateRotation()
    {
        if (Dead || ObjectLink == null)
        {
            return;
        }
        
        float homingRate = StatElement.GetStatValue<CStatHomingRate>();
        if (homingRate == 0.0f)
        {
            if (GetProto().OrientWithVelocity)
            {
                SetRotation(Quaternion.LookRotation(ObjectLink.GetComponent<Rigidbody>().velocity.normalized));
            }
            return;
        }
        
        if (Target == null)
        {
            return;
        }

        Vector3 targetPos = Target.GetPosition();
        if (Target is CEntity)
        {
            CEntity targetEntity = Target as CEntity;
            targetPos = targetEntity.GetImpactPoint();

            // Starts as world forward and is passed by reference for CalculateInterceptDirection
            // to fill in.
            Vector3 interceptDirection = Vector3.forward;
            CUtility.CalculateInterceptDirection(GetPosition(), mSpeedStat, targetPos, targetEntity.GetForwardVector(), targetEntity.StatElement.GetStatValue<CStatSpeed>(), ref interceptDirection);
            Quaternion forward = Quaternion.LookRotation(interceptDirection);

            SetRotation(forward);
        }
        else
        {
            Quaternion forward = Quaternion.LookRotation((targetPos - GetPosition()).normalized);
            Quaternion current = Quaternion.LookRotation(ObjectLink.GetComponent<Rigidbody>().transform.forward);
            Quaternion nextRotation = Quaternion.RotateTowards(current, forward, homingRate * SimTime.deltaTime);
            SetRotation(nextRotation);
        }
    }

    private void                    UpdateVelocity()
    {
        if (Dead || ObjectLink == null)
        {
            return;
        }

        // The velocity is reset along the current facing every update, so steering comes from
        // rotation and the speed stays at the speed stat.
        SetVelocity(GetRotation() * Vector3.forward * mSpeedStat);
    }
    
    public bool                     OnCollidedWithGround()
    {
        if (!GetProto().CollideWithGround)
        {
            return false;
        }

        return ProcessCollisionInternal();
    }

    /// <summary>
    /// Same-team entities and any entity other than the current target are ignored, so the
    /// projectile flies through them. Returns true when the hit consumes the projectile.
    /// </summary>
    public bool                     OnCollidedWithEntity(CEntity other)
    {
        if (other.TeamID == TeamID)
        {
            return false;
        }

        if (other != Target)
        {
            return false;
        }

        if (GetProto().DealImpactDamage && Combat != null)
        {
            Combat.Apply(other);
        }

        return ProcessCollisionInternal(other);
    }

    /// <summary>
    /// Each impact ability is created on the target's ability element when CreateOnTarget is set,
    /// and otherwise on the projectile's own element. A ground hit has no target, so on-target
    /// abilities are logged and skipped. Every created ability gets the same Combat object. The
    /// projectile is then killed and true is returned.
    /// </summary>
    private bool                    ProcessCollisionInternal(CEntity target = null)
    {
        for (int i = 0; i < GetProto().ImpactAbilities.Count; ++i)
        {
            if (GetProto().ImpactAbilities[i].CreateOnTarget && target == null)
            {
                CLog.Error("can't create impact ability {0} on target because target is null", GetProto().ImpactAbilities[i]);
                continue;
            }
            CAbilityProto proto = CGame.GameDB.GetProto<CAbilityProto>(GetProto().ImpactAbilities[i].AbilityName);
            if (proto == null)
            {
                CLog.Error("no impact ability proto found for {0} in ability {1}", GetProto().ImpactAbilities[i].AbilityName, GetProto().Name);
                continue;
            }
            
            CAbility ability  = proto.Create(GetProto().ImpactAbilities[i].CreateOnTarget ? target.AbilityElement : AbilityElement);
            ability.SourceCombat = Combat;
            ability.Activate();
        }

        Vector3 pos = GetPosition();
        
        if (!string.IsNullOrEmpty(GetProto().ImpactPrefabName))
        {
            GameObject lePrefab = CResourceCache.Load(GetProto().ImpactPrefabName) as GameObject;
            if (lePrefab != null)
            {
                // The impact prefab is spawned at the projectile's position with the prefab's own
                // rotation, not the projectile's.
                TrashMan.spawn(lePrefab, pos, lePrefab.transform.rotation);
            }
        }
        
        if (!string.IsNullOrEmpty(GetProto().ImpactSoundName))
        {
            MasterAudio.PlaySound3DAtVector3AndForget(GetProto().ImpactSoundName, pos);
        }

        CGame.Instance.Kill(this);
        return true;
    }

    public override void            AddCurrentTargets(ref List<ISimTargetable> targets)
    {
        // Reports the single Target as the projectile's only current target.
        targets.Add(Target);
    }
}
