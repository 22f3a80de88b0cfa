/*
 * Holds an entity's stats, built in order from its proto's stat protos or copied from another
 * element. Stats are looked up in three ways: by exact runtime type, by assignable type, or by
 * proto type. They are ticked together through OnUpdate. Multiplier handlers are attached to, or
 * detached from, every stat whose proto has exactly the given type.
 */
using System;
using System.Collections.Generic;

public class CStatElement : CElement
{
    public CStatElement(CStatElementProto proto, CEntity owner) : base(owner)
    {
        Stats = new List<CStat>();
        // A null proto or null stat list leaves an empty list instead of failing.
        if (proto == null || proto.Stats == null)
        {
            return;
        }
        for (int i = 0; i < proto.Stats.Count; ++i)
        {
            Stats.Add(proto.Stats[i].Create(this));
        }
    }

    /// <summary>
    /// Snapshot for a combat: each stat copied at its current (multiplied) value, with no owner
    /// entity, so changes to the copy never reach the entity.
    /// </summary>
    public CStatElement(CStatElement other) : base(null)
    {
        Stats = new List<CStat>();
        for (int i = 0; i < other.Stats.Count; ++i)
        {
            CStat copy = other.Stats[i].Proto.Create(this);
            copy.SetBaseValue(other.Stats[i].BaseValue);
            copy.SetValue(other.Stats[i].Value);
            Stats.Add(copy);
        }
    }

    public List<CStat> Stats { get; private set; }

    public void OnUpdate()
    {
        for (int i = 0; i < Stats.Count; ++i)
        {
            Stats[i].OnUpdate();
        }
    }

    public CStat GetStat(Type statType)
    {
        for (int i = 0; i < Stats.Count; ++i)
        {
            // Exact type match: a subclass of statType is not returned here, unlike GetStat<T>.
            if (Stats[i].GetType() == statType)
            {
                return Stats[i];
            }
        }
        return null;
    }

    public T GetStat<T>() where T : CStat
    {
        for (int i = 0; i < Stats.Count; ++i)
        {
            // The first stat assignable to T wins, so asking for a base type can return a derived
            // stat.
            if (Stats[i] is T)
            {
                return (T)Stats[i];
            }
        }
        return null;
    }

    public CStat GetStatByProto<T>() where T : CStatProto
    {
        for (int i = 0; i < Stats.Count; ++i)
        {
            // Matches the proto's type, not the stat's, and allows proto subclasses of T.
            if (Stats[i].Proto is T)
            {
                return Stats[i];
            }
        }
        return null;
    }

    public float GetStatValue<T>() where T : CStat
    {
        T stat = GetStat<T>();
        // A missing stat reads as 0, the same as a stat whose value is 0.
        return stat != null ? stat.Value : 0f;
    }

    public float GetStatFraction<T>() where T : CStat
    {
        T stat = GetStat<T>();
        return stat != null ? stat.GetFraction() : 0f;
    }

    public void AddCalculateDelegate(Type statProtoType, CStat.OnStatCalculateMultiplierDelegate handler)
    {
        for (int i = 0; i < Stats.Count; ++i)
        {
            // Proto types must match exactly, and every matching stat gets the handler. Adding the
            // same handler twice subscribes it twice, and each removal takes off one subscription.
            if (Stats[i].Proto.GetType() == statProtoType)
            {
                Stats[i].StatCalculateMultiplierHandler += handler;
            }
        }
    }

    public void RemoveCalculateDelegate(Type statProtoType, CStat.OnStatCalculateMultiplierDelegate handler)
    {
        for (int i = 0; i < Stats.Count; ++i)
        {
            if (Stats[i].Proto.GetType() == statProtoType)
            {
                Stats[i].StatCalculateMultiplierHandler -= handler;
            }
        }
    }
}
