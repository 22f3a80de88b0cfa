/// <summary>
/// Answers two questions: whether all enemies are defeated, and which team ID applies.
/// </summary>
public interface IConditionQuery
{
    bool AllEnemiesDefeated();
    int GetTeamID();
}
