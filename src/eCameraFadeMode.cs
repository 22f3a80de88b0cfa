/// <summary>
/// Camera fade modes: fade in, fade out, or both in either order.
/// </summary>
public enum eCameraFadeMode
{
    In,
    Out,
    InOut,
    OutIn
}
