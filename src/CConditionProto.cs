using System;
using System.Xml.Serialization;

[Serializable]
[XmlInclude(typeof(CConditionAlliedProto))]
[XmlInclude(typeof(CConditionAllEnemiesDefeatedProto))]
[XmlInclude(typeof(CConditionPlayerDefeatedProto))]
public abstract class CConditionProto
{
    /// <summary>
    /// target is null for map conditions.
    /// </summary>
    public abstract bool IsSatisfied(IConditionQuery owner, IConditionQuery target);
}
