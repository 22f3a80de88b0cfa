/*
 * Holds when the owner reports that all enemies are defeated; the target is not consulted.
 */
using System;

[Serializable]
public class CConditionAllEnemiesDefeatedProto : CConditionProto
{
    public override bool IsSatisfied(IConditionQuery owner, IConditionQuery target)
    {
        return owner.AllEnemiesDefeated();
    }
}
