/*
 * Carries the stats of one attack from a source participant and resolves them against a target. A
 * combat is built from the source's stat element or copied from another combat, and more stats can
 * be merged in through Combine or CombineStats. Apply then reads power and armor piercing from
 * this combat and damage reduction, shields, armor and health from the target, changes the
 * target's stats, and reports the result through the target's OnDamaged.
 */
using UnityEngine;
using System.Collections.Generic;

public class CCombat
{
    public CCombat(ICombatParticipant source)
    {
        Source      = source;
        // The stat element is built from the source's element at construction time, so stats added
        // later through CombineStats go into this combat's own element object.
        StatElement = new CStatElement(source.GetStatElement());
    }

    public CCombat(CCombat other)
    {
        Source                  = other.Source;
        SuppressDamageEffects   = other.SuppressDamageEffects;
        // The copy gets a new CStatElement object, so a projectile can merge its own stats into
        // the copy without touching the other combat's element.
        StatElement             = new CStatElement(other.StatElement);
    }

    public ICombatParticipant   Source          { get; protected set; }
    public CStatElement         StatElement     { get; protected set; }
    public bool                 SuppressDamageEffects { get; set; }

    public void Combine(CCombat otherCombat)
    {
        CombineStats(otherCombat.StatElement);
    }

    /// <summary>
    /// Merges in two passes. First, each stat already here is matched by exact runtime type in the
    /// other element and updated through ApplyOtherStat. Then stats that exist only in the other
    /// element are added, but only when their proto uses the Add operator; others are dropped. A
    /// null element changes nothing.
    /// </summary>
    public void CombineStats(CStatElement otherStatElement)
    {
        if (otherStatElement == null)
        {
            return;
        }
        
        List<CStat> otherStats = otherStatElement.Stats;

        for (int i = 0; i < StatElement.Stats.Count; ++i)
        {
            CStat r = StatElement.Stats[i];
            System.Type t = r.GetType();
            CStat s = otherStatElement.GetStat(t);
            if (s != null)
            {
                r.ApplyOtherStat(s);
            }
        }

        for (int i = 0; i < otherStats.Count; ++i)
        {
            CStat s = StatElement.GetStat(otherStats[i].GetType());
            // The first loop has already run, so a stat added here is built fresh from the other
            // stat's proto and is not passed through ApplyOtherStat in this call.
            if (s == null && otherStats[i].Proto.Operator == eStatApplyOperator.Add)
            {
                CStat n = otherStats[i].Proto.Create(null);
                StatElement.Stats.Add(n);
            }
        }
    }

    public void Apply(ICombatParticipant target)
    {
        // With the NoDamage setting on, nothing changes and OnDamaged is not called.
        if (GameSettings.Instance.IsSet(eGameSetting.NoDamage))
        {
            return;
        }
        
        if (target == null)
        {
            return;
        }
        
        float power = StatElement.GetStatValue<CStatPower>();

        // calc damage reduction
        CStatElement targetStatElement = target.GetStatElement();
        // Damage reduction scales power by 1 minus the reduction, clamped to 0..1. For example,
        // power 10 with reduction 0.2 gives 8, and a reduction above 1 gives 0.
        float damageReduction = targetStatElement.GetStatValue<CStatDamageReduction>();
        power *= Mathf.Clamp01(1.0f - damageReduction);
        
        float computedPower = power;

        // do shield damage
        CStatShields targetShields = targetStatElement.GetStat<CStatShields>();
        float shieldsDamage = 0.0f;
        // A hit that lands on shields removes exactly one shield point, whatever the power, and
        // then does no health damage.
        if (computedPower > 0.0f && targetShields != null && targetShields > 0.0f)
        {
            shieldsDamage = 1.0f;
            targetShields.AdjustValue(-shieldsDamage);
            computedPower = 0.0f;
        }

        // drain damage through armor
        CStatArmor targetArmor = targetStatElement.GetStat<CStatArmor>();
        if (targetArmor != null && computedPower > 0.0f && targetArmor != null && targetArmor.Value != 0.0f)
        {
            float armorFactor = 1.0f;
            armorFactor *= (1.0f - StatElement.GetStatValue<CStatArmorPiercing>());
            // Armor is first scaled down by the attacker's piercing. For example, power 8, armor
            // 0.5 and piercing 0.4 give an armorFactor of 0.6, so the damage is 8 * (1 - 0.3) =
            // 5.6.
            computedPower *= (1.0f - (armorFactor * targetArmor));
        }

        // do actual damage
        if (computedPower > 0.0f)
        {
            CStatHealth targetHealth = targetStatElement.GetStat<CStatHealth>();
            if (targetHealth != null)
            {
                targetHealth.AdjustValue(-computedPower);
            }
        }

        // OnDamage for effects
        target.OnDamaged(this, computedPower, shieldsDamage);
    }
}
