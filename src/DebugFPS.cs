/*
 * Shows a frame rate averaged over sampling windows as overlay text, and each frame places that
 * text 5 units in front of the primary camera, facing the same way the camera faces.
 */
using UnityEngine;

[RequireComponent(typeof(TMPro.TextMeshPro))]
public class DebugFPS : MonoBehaviour
{
    public float SamplingRate = 2.0f ;

    private TMPro.TextMeshPro mText;
    private int mFrame;
    private double mFrameStartTime;
    private double mFPS;

    // Use this for initialization
    void Start ()
    {
        mText = GetComponent<TMPro.TextMeshPro>();
        mText.isOverlay = true;

        mFrameStartTime = Time.realtimeSinceStartup;
	}
	
	// Update is called once per frame
	void Update ()
    {
        mFrame++;
        double frameDuration = Time.realtimeSinceStartup - mFrameStartTime;
        // A window closes once it spans more than 1/SamplingRate seconds; at the default 2.0 that
        // means over 0.5 s, so 31 frames counted over 0.52 s gives about 59.6.
        if( (frameDuration*SamplingRate) > 1.0 )
        {
            mFPS = mFrame / frameDuration;
            mFrame = 0;
            mFrameStartTime = Time.realtimeSinceStartup;
        }

        mText.text = mFPS.ToString("F1");

        // Move in front of the camera as needed
        Transform cameraTransform = CameraManager.Instance.GetCameraTransform(eCameraType.Primary);
        transform.position = cameraTransform.position + cameraTransform.forward * 5.0f;
        transform.rotation = cameraTransform.rotation;
	}
}
