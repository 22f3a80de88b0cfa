/// <summary>
/// How an entity moves: on land (0) or through the air (1).
/// </summary>
public enum eEntityMoveType
{
    Land,
    Air
}
