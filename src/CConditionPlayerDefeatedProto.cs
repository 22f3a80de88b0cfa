using System;

/// <summary>
/// Satisfied once the player has no health left.
/// </summary>
[Serializable]
public class CConditionPlayerDefeatedProto : CConditionProto
{
    public override bool IsSatisfied(IConditionQuery owner, IConditionQuery target)
    {
        return CGame.Instance.Player.StatElement.GetStat<CStatHealth>().Value <= 0f;
    }
}
