/// <summary>
/// Camera types; Primary is the single value, so it is 0.
/// </summary>
public enum eCameraType
{
    Primary
}
