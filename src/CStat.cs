/*
 * Base for numeric stats built from a prototype and owned by a stat element. The stored value
 * starts from the prototype's base value, or at zero when the prototype asks for that. It then
 * changes through the set, adjust and apply methods. Subclasses react through OnChanged, cap at
 * the base through BaseIsMax, and tick through OnUpdate. Reads through Value pass the stored
 * number through the multiplier handler, so Value can differ from what was stored.
 */
using System;
using UnityEngine;

public abstract class CStat
{
    private CStatProto mProto;

    private CStatElement mOwnerElement;

    private float mValue;
    private float mBaseValue;

    /// <summary>
    /// Listeners can scale the multiplier, which is passed by ref.
    /// </summary>
    public OnStatCalculateMultiplierDelegate StatCalculateMultiplierHandler; // Replaces the earlier cache mechanism.

    public CStat(CStatProto proto, CStatElement owner)
    {
        mProto = proto;
        mOwnerElement = owner;
        // An empty handler lets Value invoke the delegate before anyone subscribes.
        this.StatCalculateMultiplierHandler = delegate(System.Type statProtoType, ref float multiplier) { };
        Reset();
    }

    public CStatProto Proto
    {
        get { return mProto; }
    }

    public CStatElement OwnerElement { get { return mOwnerElement; } }

    public float Value
    {
        get
        {
            // Delegate to calculate each of the multipliers.
            float stateMultiplier = 1.0f;
            // Handlers receive the prototype's runtime type to tell stats apart. For example, a
            // stored 10 with one handler multiplying by 1.5 reads as 15.
            this.StatCalculateMultiplierHandler(this.Proto.GetType(), ref stateMultiplier);
            
            return mValue * stateMultiplier;
        }
        protected set
        {
            mValue = value;
        }
    }

    public float BaseValue
    {
        get { return mBaseValue; }
        protected set { mBaseValue = value; }
    }

    public virtual void Reset()
    {
        // With ZeroInitialValue the stat starts empty but keeps its base: base 100 gives value 0
        // and base 100, and OnChanged does not fire. Otherwise both become 100.
        if (Proto.ZeroInitialValue)
        {
            mValue = 0;
            mBaseValue = Proto.BaseValue;
        }
        else
        {
            SetValue(Proto.BaseValue, true);
        }
    }

    public virtual void SetValue(float value, bool setBase = false)
    {
        // An unchanged value (and base, where setBase) returns early, so OnChanged fires only on a
        // real change.
        if (value == mValue && (!setBase || value == mBaseValue)) return;
        
        mValue = value;
        
        if (setBase)
            mBaseValue = value;
        
        OnChanged();
    }

    /// <summary>
    /// Sets the base value.
    /// </summary>
    public virtual void SetBaseValue(float baseValue)
    {
        if (BaseValue == baseValue) return;
        
        BaseValue = baseValue;
        
        OnChanged();
    }

    /// <summary>
    /// Adds delta to the raw stored value, not the multiplied one. The result is clamped to the
    /// base when BaseIsMax and never below zero, and the change actually applied is returned. For
    /// example, value 90, base 100 and delta 25 on a capped stat give 100 and return 10.
    /// </summary>
    public virtual float AdjustValue(float delta, bool adjustBase = false)
    {
        float preAdjust = mValue;
        mValue += delta;

        if (BaseIsMax())
            mValue = Mathf.Min(mValue, mBaseValue);

        mValue = Mathf.Max(mValue, 0f);

        // adjustBase copies the clamped result into the base.
        if (adjustBase)
            mBaseValue = mValue;

        if (mValue != preAdjust)
            OnChanged();

        return mValue - preAdjust;
    }

    public virtual void OnChanged()
    {
    }

    public virtual bool BaseIsMax()
    {
        return false;
    }

    public virtual void OnUpdate()
    {
    }


    public float GetFraction()
    {
        // A zero base returns 0 instead of dividing; otherwise the multiplied Value is divided by
        // the raw base.
        if (BaseValue == 0) return 0;
        return Value / BaseValue;
    }

    /// <summary>
    /// Folds another stat's multiplied Value into this raw value, adding or multiplying according
    /// to the other prototype's operator. Null is ignored, OnChanged does not fire, and this stat
    /// is returned for chaining.
    /// </summary>
    public CStat ApplyOtherStat(CStat otherStat)
    {
        if (otherStat != null)
        {
            if (otherStat.Proto.Operator == eStatApplyOperator.Add)
                mValue += otherStat.Value;
            else
                mValue *= otherStat.Value;
        }
        return this;
    }
    
    /// <summary>
    /// Lets a stat be used directly as a float, yielding the multiplied Value.
    /// </summary>
    public static implicit operator float(CStat d)
    {
        return d.Value;
    }

    #region Delegate Define
    /// <summary>
    /// Delegate to calculate the multiplier applied to the stat value.
    /// </summary>
    public delegate void OnStatCalculateMultiplierDelegate(System.Type statProtoType, ref float multiplier);
    #endregion
}
