using UnityEngine;

using InControl;

[AddComponentMenu("Camera/Simple Smooth Mouse Look ")]
public class MouseLook : MonoBehaviour {
	public bool SlaveToMainCamera = false;

    private Vector2 _mouseAbsolute;
    private Vector2 _smoothMouse;

    public bool lockCursor;

	public Vector2 targetDirection;
	public GameObject characterBody;
	
	public Vector2 clampInDegrees = new Vector2(360f, 180f);
	
	public Vector2 sensitivity = new Vector2(2.0f, 2.0f);
	public Vector2 smoothing = new Vector2(3f, 3f);
	
	void Start ()
	{
		if (UnityEngine.VR.VRSettings.enabled)
		{
			// If VR is enabled, disable this script.
			this.enabled = false;
			return;
		}

		// Set target direction to the camera's initial orientation.
		ResetBaselineRotation(transform.localRotation);

		Cursor.lockState = CursorLockMode.None;
		Cursor.visible = true;
	}

	public void ResetBaselineRotation(Quaternion localRotation) {
		// Set target direction to the view's initial orientation.
		this.targetDirection = localRotation.eulerAngles;

		// Reset the absolute angle
		_mouseAbsolute = Vector2.zero;
	}
	
	void Update ()
	{
		if (UnityEngine.VR.VRSettings.enabled)
		{
			// If VR is enabled, disable this script.
			this.enabled = false;
			return;
		}

		if (SlaveToMainCamera) {
			//update own camera to be same as main camera
			transform.localRotation = Camera.main.transform.rotation;
		} else {

			// Toggle the cursor when you press the left Alt key
			if (Input.GetKeyUp(KeyCode.LeftAlt))
			{
				lockCursor = !lockCursor;
			}
			Cursor.visible = !lockCursor;
			Cursor.lockState = lockCursor ? CursorLockMode.Locked : CursorLockMode.None;

			// Don't process the mouse anymore if the cursor is locked
			if (!lockCursor)
				return;

			// Get raw mouse input for a cleaner reading on more sensitive mice.
			Vector2 mouseDelta = new Vector2( Input.GetAxisRaw( "mouse x" ), Input.GetAxisRaw( "mouse y" ) );
			if( InputManager.InvertYAxis ) {
				mouseDelta.y *= -1;
			}

			//gvr mouse emulation
			
			if (!(UnityEngine.VR.VRSettings.enabled)) {
				var input = InputManager.ActiveDevice.RightStick.Vector;

				//scale it
				input *= 5f;

				//normalize output
				if (input.sqrMagnitude > 25) {
					input *= 5f / input.magnitude;

				}
				//apply it
				mouseDelta += input;
			}
			
			// Scale input against the sensitivity setting and multiply that against the smoothing value.
			mouseDelta = Vector2.Scale (mouseDelta, new Vector2 (sensitivity.x * smoothing.x, sensitivity.y * smoothing.y));
			
			// Interpolate mouse movement over time to apply smoothing delta.
			_smoothMouse.x = Mathf.Lerp (_smoothMouse.x, mouseDelta.x, 1f / smoothing.x);
			_smoothMouse.y = Mathf.Lerp (_smoothMouse.y, mouseDelta.y, 1f / smoothing.y);
			
			// Find the absolute mouse movement value from point zero.
			_mouseAbsolute += _smoothMouse;
			
			// Clamp and apply the local x value first, so as not to be affected by world transforms.
			if (clampInDegrees.x < 360)
				_mouseAbsolute.x = Mathf.Clamp (_mouseAbsolute.x, -clampInDegrees.x * 0.5f, clampInDegrees.x * 0.5f);
		
			// Then clamp and apply the global y value.
			if (clampInDegrees.y < 360)
				_mouseAbsolute.y = Mathf.Clamp (_mouseAbsolute.y, -clampInDegrees.y * 0.5f, clampInDegrees.y * 0.5f);

			transform.localRotation = Quaternion.identity;

			transform.Rotate(new Vector3( -_mouseAbsolute.y, _mouseAbsolute.x , 0 ));
		}
	}
}
