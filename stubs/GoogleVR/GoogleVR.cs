// Stand-in for the Google VR SDK (Gvr*): no Daydream controller attached, so buttons read false and poses identity.
using UnityEngine;

public class GvrController : MonoBehaviour
{
    public static Vector3 Accel { get { return Vector3.zero; } }
    public static Quaternion Orientation { get { return Quaternion.identity; } }
    public static bool AppButton { get { return false; } }
    public static bool AppButtonUp { get { return false; } }
    public static bool ClickButton { get { return false; } }
    public static bool ClickButtonDown { get { return false; } }
    public static bool ClickButtonUp { get { return false; } }
    public static bool IsTouching { get { return false; } }
    public static bool TouchDown { get { return false; } }
    public static bool TouchUp { get { return false; } }
    public static Vector2 TouchPos { get { return Vector2.zero; } }
}

public class GvrArmModel : MonoBehaviour
{
    /// <summary>
    /// Always null here, unlike the Google VR SDK, which returns the active arm model.
    /// </summary>
    public static GvrArmModel Instance { get { return null; } }
    public Vector3 pointerPosition { get { return Vector3.zero; } }
    public Quaternion pointerRotation { get { return Quaternion.identity; } }
}

public class GvrSettings
{
    public enum UserPrefsHandedness { Right, Left }

    public static UserPrefsHandedness Handedness { get { return UserPrefsHandedness.Right; } }
}
