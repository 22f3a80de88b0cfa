/// <summary>
/// What a hazard targets: sockets (0) or creeps (1).
/// </summary>
public enum eHazardTargetType
{
    Sockets,
    Creeps
}
