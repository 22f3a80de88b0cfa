/// <summary>
/// Team IDs: Player_01 is 0 and Enemy_01 is 1.
/// </summary>
public enum eTeamID
{
    Player_01,
    Enemy_01
}
