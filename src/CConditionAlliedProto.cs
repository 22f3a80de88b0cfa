using System;

/// <summary>
/// Equal: owner and target are on the same team; NotEqual: they are enemies.
/// </summary>
[Serializable]
public class CConditionAlliedProto : CConditionProto
{
    public eConditionCompareType CompareType { get; set; }

    public override bool IsSatisfied(IConditionQuery owner, IConditionQuery target)
    {
        if (target == null)
        {
            return false;
        }

        bool allied = owner.GetTeamID() == target.GetTeamID();
        return CompareType == eConditionCompareType.Equal ? allied : !allied;
    }
}
