/*
 * Applies the ability's combat payload to every CEntity target, either once as execution begins or
 * in NumTicks evenly spaced ticks across Duration. When no targets are left, it finishes early.
 */
using UnityEngine;


public class CAbilityCombat : CAbility
{
    public CAbilityCombat(CAbilityCombatProto proto, CAbilityElement ownerElement)
        : base(proto, ownerElement)
    {
    }

    public new CAbilityCombatProto GetProto()
    {
        return mProto as CAbilityCombatProto;
    }

    float mNextTickTime = 0;    

    protected override void OnStartExecute()
    {
        if (GetProto().NumTicks > 0)
        {
            // Ticks fall at the midpoint of each interval: Duration 2 and NumTicks 4 give ticks at
            // 0.25, 0.75, 1.25 and 1.75 after start.
            mNextTickTime = SimTime.time + 0.5f * GetProto().Duration / GetProto().NumTicks;
        }
        else
        {
            ApplyCombat();
        }
        base.OnStartExecute();
    }

    protected override void OnExecute()
    {
        // De-optimize simulation if not enough ticks to keep pace with simulation framerate.
        if (GetProto().NumTicks > 0)
        {
            // Catches up on several ticks in one frame when that frame spans more than one
            // interval.
            while (SimTime.time >= mNextTickTime)
            {
                ApplyCombat();
                mNextTickTime += GetProto().Duration / GetProto().NumTicks;
            }
        }
        base.OnExecute();
    }


    protected void ApplyCombat()
    {
        GetTargets();
        if (mTargets.Count == 0)
        {
            Finish();
            return;
        }
        for (int i = 0; i < mTargets.Count; ++i)
        {
            CEntity entity = mTargets[i] as CEntity;
            if (entity != null)
            {
                mCombat.Apply(entity);
            }
        }
    }
}
