/*
 * Keeps one persistent camera rig. The first instance survives scene loads and destroys later
 * copies. It registers the inspector camera setups for lookup by camera type and resets the rig to
 * its starting pose on each scene load. Every LateUpdate it smooths the primary look direction
 * over the last five samples, taken from head tracking in VR and from the camera's parent
 * otherwise, and writes it to the primary look transform, exaggerating pitch and yaw in VR. Static
 * Fade sets the overlay alpha of renderers under the primary root, either at once or through a
 * coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// The cameras and transforms for one camera type. Lookups return the first setup of a matching
/// type.
/// </summary>
[System.Serializable]
public class MultiCameraSetup {
	public eCameraType CameraType;
	public GameObject CameraRootObject;
	public Transform VRCamerasAnchor;
	public Camera StandardCamera;
	public Transform StandardLookTransform;
	public Camera[] VRCameras;
	public Transform VRLookTransform;
}

/// <summary>
/// read class definition for details
/// </summary>
public class CameraManager : MonoBehaviour {
	public MultiCameraSetup[] InitialCameraSetup;

	/// <summary>
	/// Set in Awake before Awake itself reads Instance to collect the fade renderers.
	/// </summary>
	private static CameraManager mInstance;

	private List<MultiCameraSetup> mCameraSetups = new List<MultiCameraSetup>();
	private Vector3 mDefaultPos;
	private Quaternion mDefaultRot;
	private MeshRenderer[] mFadeRenderers;

	public static CameraManager Instance {
		get {
			return mInstance;
		}
	}

	public Quaternion AdditionalExternalCameraRotation { get; set; }

	public MeshRenderer[] FadeRenderers {
		get {
			return mFadeRenderers;
		}
	}

	private void Awake() {
		if (mInstance != null) {
			// Duplicate rigs are destroyed at once and skip the rest of Awake, so their setups are
			// never registered.
			DestroyImmediate(gameObject);
			return;
		}

		mInstance = this;
		DontDestroyOnLoad(gameObject);

		SceneManager.sceneLoaded += OnSceneLoaded;

		foreach (MultiCameraSetup cameraSetup in InitialCameraSetup) {
			mCameraSetups.Add(cameraSetup);
		}

		// The pose captured here is what ResetToDefaultView restores on every scene load.
		mDefaultPos = transform.position;
		mDefaultRot = transform.rotation;

		// Every MeshRenderer under the primary root, inactive ones included, becomes a fade
		// overlay and starts disabled. This needs a Primary setup, or GetCameraRootObject returns
		// null.
		mFadeRenderers = Instance.GetCameraRootObject(eCameraType.Primary).GetComponentsInChildren<MeshRenderer>(true);
		for (int iRend = 0; iRend < mFadeRenderers.Length; iRend++) {
			mFadeRenderers[iRend].enabled = false;
		}

		// Fills the history with the current forward so early smoothed frames don't average in
		// zero vectors.
		mSmoothedLookVector = GetCameraTransform(eCameraType.Primary).forward;
		for (int iLook = 0; iLook < mLookDirectionHistory.Length; iLook++) {
			mLookDirectionHistory[iLook] = mSmoothedLookVector;
		}
	}

	private void Start() {
		// move the audio listener to the camera
		Transform listener = GameHook.Instance.AudioListenerTransform;
		if (listener != null) {
			Transform cameraTransform = GetCameraTransform(eCameraType.Primary);
			if (cameraTransform != null) {
				// Moves the audio listener onto the primary look transform with no local offset,
				// so audio follows the view.
				listener.parent = cameraTransform;
				listener.localPosition = Vector3.zero;
				listener.localRotation = Quaternion.identity;
			}
		}
	}

	private const int mLookDirectionHistoryLength = 5;
	private int mLookDirectionIndex;
	/// <summary>
	/// Ring buffer of recent look directions. The newest sits at mLookDirectionIndex and older ones
	/// follow at higher wrapped indices.
	/// </summary>
	private Vector3[] mLookDirectionHistory = new Vector3[mLookDirectionHistoryLength];
	private Vector3 mSmoothedLookVector;

	private void LateUpdate() {
		// apply some smoothing on the look vector
		if (UnityEngine.VR.VRSettings.enabled) {
			// Uses the head node's tracked rotation applied to forward.
			UpdateLookVector(UnityEngine.VR.InputTracking.GetLocalRotation(UnityEngine.VR.VRNode.Head) * Vector3.forward);
		}
		else {
			UpdateLookVector(GetCameraTransform(eCameraType.Primary).parent.forward);
		}

		if (UnityEngine.VR.VRSettings.enabled) {
			MultiCameraSetup cameraSetup = GetCameraSetup(eCameraType.Primary);
			// keep the look vector transform (the binding for VR powers, etc) on standard look transform
			cameraSetup.VRLookTransform.position = cameraSetup.StandardCamera.transform.position;
			GetCameraTransform(eCameraType.Primary).rotation = CalculateModifiedLookRotation(Quaternion.LookRotation(mSmoothedLookVector));
		}
		else {
			GetCameraTransform(eCameraType.Primary).rotation = Quaternion.LookRotation(mSmoothedLookVector);
		}
	}

	/// <summary>
	/// For example, look pitch 30 and yaw 40: removing the 10-degree static pitch gives x 20,
	/// scaled by 1.35 to 27. The extra yaw is 12, weighted by 60/72 to add 10, giving 50. Adding
	/// the static pitch back gives pitch 37 and yaw 50.
	/// </summary>
	private Quaternion CalculateModifiedLookRotation(Quaternion lookRotation) {
		// magic constants to adjust pitch of the camera during VR
		float posPitchScalar = 1.15f;
		float negPitchScalar = 1.35f;
		float yawScalar = 1.3f;

		Quaternion staticRotation = Quaternion.Euler(10, 0, 0);

		Vector3 eulers = lookRotation.eulerAngles;
		Vector3 staticEulers = staticRotation.eulerAngles;

		// convert to -180/180 degrees
		if (eulers.x > 180) {
			eulers.x -= 360;
		}
		if (eulers.y > 180) {
			eulers.y -= 360;
		}
		if (eulers.z > 180) {
			eulers.z -= 360;
		}

		// subtract our static offset
		eulers -= staticEulers;
		
		// do pitch first
		if (eulers.x > 0) {
			// Positive x, which is pitching down in Unity, scales by 1.35; zero or negative x
			// scales by 1.15.
			eulers.x *= negPitchScalar;
		}
		else {
			eulers.x *= posPitchScalar;
		}
		
		// yaw is trickier
		// we can't just apply this constant to every yaw unit, because we'll cross
		// into up/down threshold, so we have to apply it less the closer to that
		// threshold we get
		float preAdjustYaw = eulers.y * (yawScalar - 1);
		float weight;
		float thresh = 60;
		// The weight shrinks as the extra yaw grows, so the added yaw 60p/(60+|p|) always stays
		// below 60 degrees. At an extra of 60 the weight is 0.5.
		weight = thresh / (thresh + Mathf.Abs(preAdjustYaw));
		eulers.y += preAdjustYaw * weight;

		// add back static
		eulers += staticEulers;

		// clamp
		eulers.x = Mathf.Clamp(eulers.x, -89, 89);
		// Clamping pitch and roll to 89 degrees keeps the view short of straight up or down.
		eulers.z = Mathf.Clamp(eulers.z, -89, 89);

		// create final rotation
		return Quaternion.Euler(eulers);
	}

	/// <summary>
	/// Linear search over the registered setups. It returns null if none matches, and the getters
	/// below then return null as well.
	/// </summary>
	private MultiCameraSetup GetCameraSetup(eCameraType cameraType) {
		for (int i = 0; i < mCameraSetups.Count; i++) {
			if (mCameraSetups[i].CameraType == cameraType) {
				return mCameraSetups[i];
			}
		}
		return null;
	}

	public GameObject GetCameraRootObject(eCameraType cameraType) {
		MultiCameraSetup cameraSetup = GetCameraSetup(cameraType);
		if (cameraSetup == null) {
			return null;
		}
		return cameraSetup.CameraRootObject;
	}

	public Transform GetCameraTransform(eCameraType cameraType) {
		MultiCameraSetup cameraSetup = GetCameraSetup(cameraType);
		if (cameraSetup == null) {
			return null;
		}
		return cameraSetup.StandardLookTransform;
	}

	/// <summary>
	/// In VR, input aims with the laser pointer; otherwise it uses the camera look transform.
	/// </summary>
	public Transform GetInputTransform(eCameraType cameraType) {
		MultiCameraSetup cameraSetup = GetCameraSetup(cameraType);
		if (cameraSetup == null) {
			return null;
		}
		if (UnityEngine.VR.VRSettings.enabled) {
			return GameHook.Instance.LaserPointer.transform;
		}
		else {
			return GetCameraTransform(cameraType);
		}
	}

	/// <summary>
	/// A static handle, so a new fade stops the running one and only one fade coroutine runs at a
	/// time.
	/// </summary>
	private static Coroutine mFadeCoroutine;

	/// <summary>
	/// Fade the camera in or out. If duration is 0, uses mechanism that avoids 1-frame late update.
	/// 
	/// NOTE: MUST make sure VR camera overlay transform is in sync with fader times!
	/// </summary>
	public static void Fade(eCameraType cameraType, eCameraFadeMode fadeMode, float duration) {
		if (Instance.FadeRenderers.Length == 0) {
			CLog.Warn("no MeshRenderers for fading");
			return;
		}

		// Zero duration sets the end alpha at once: 1 for Out and InOut, 0 for In and OutIn.
		// Renderers are disabled when the alpha is 0.
		if (duration == 0) {
			float endingIntensity = 0;
			if (fadeMode == eCameraFadeMode.Out || fadeMode == eCameraFadeMode.InOut) {
				endingIntensity = 1.0f;
			}
			for (int i = 0; i < Instance.FadeRenderers.Length; i++) {
				Instance.FadeRenderers[i].material.SetColor("_echoRGBA", Color.black.WithAlpha(endingIntensity));
				Instance.FadeRenderers[i].enabled = endingIntensity > 0f ? true : false;
			}
			return;
		}

		if (mFadeCoroutine != null) {
			Instance.StopCoroutine(mFadeCoroutine);
		}
		mFadeCoroutine = Instance.StartCoroutine(FadeSequence(fadeMode, duration, Instance.FadeRenderers));
	}

	/// <summary>
	/// Starts from the first renderer's current alpha and lerps every frame. In and Out go straight
	/// to the final alpha. InOut and OutIn aim at the opposite alpha, peaking at the halfway point,
	/// then lerp back from the final alpha. For example, OutIn from alpha 0 reaches 0.5 at a
	/// quarter, 1 at half, and 0.5 again at three quarters.
	/// </summary>
	private static IEnumerator FadeSequence(eCameraFadeMode fadeMode, float duration, MeshRenderer[] fadeRenderers) {
		float currentOverlayIntensity = 1.0f; // 0-1 RGBA
		for (int i = 0; i < fadeRenderers.Length; i++) {
			fadeRenderers[i].enabled = true;
			if (i == 0) {
				var currentEchoColor = fadeRenderers[i].material.GetColor("_echoRGBA");
				currentOverlayIntensity = currentEchoColor.a;
			}
		}

		float startTime = Time.time;
		float fadeEndTime = startTime + duration;

		float finalIntensity = 1.0f;
		if (fadeMode == eCameraFadeMode.In || fadeMode == eCameraFadeMode.OutIn) {
			finalIntensity = 0.0f;
		}
		// In-out and out-in pass through the other intensity halfway, then come to the final one.
		float targetIntensity = finalIntensity;
		
		// Runs on Time.time, not simulation time, and stops on the first frame past the end.
		while(Time.time <= fadeEndTime) {
			float t = (Time.time - startTime) / duration;
			float modifiedT = t;
			switch(fadeMode) {
				case eCameraFadeMode.In:
				case eCameraFadeMode.Out:
					modifiedT = t;
					break;
				case eCameraFadeMode.InOut:
				case eCameraFadeMode.OutIn:
					modifiedT = 2.0f * (0.5f - Mathf.Abs(t - 0.5f));
					targetIntensity = 1.0f - finalIntensity;
					if (t > 0.5f) {
						currentOverlayIntensity = finalIntensity;
					}
					break;
			}

			// "echoRGBA" is "echo rgb and a" : the overlay's rgb value is the echo rgb times the current skybox texture, 
			// and the echo a determines the intensity of the overlay. 
			float intensity = Mathf.Lerp(currentOverlayIntensity, targetIntensity, modifiedT);

			for (int i = 0; i < fadeRenderers.Length; i++) {
				fadeRenderers[i].material.SetColor("_echoRGBA", Color.black.WithAlpha(intensity));
			}

			// Waits one frame.
			yield return 0;
		}

		// Writes the exact final alpha, since the loop can end short of it, and disables the
		// overlays when it is 0.
		for (int i = 0; i < fadeRenderers.Length; i++) {
			fadeRenderers[i].material.SetColor("_echoRGBA", Color.black.WithAlpha(finalIntensity));
			fadeRenderers[i].enabled = finalIntensity > 0 ? true : false;
		}
	}

	/// <summary>
	/// Moves the rig's root, not the look transform.
	/// </summary>
	public void TeleportToViewTransform(Transform tx) {
		transform.position = tx.position;
		transform.rotation = tx.rotation;
	}

	public void ResetToDefaultView() {
		transform.position = mDefaultPos;
		transform.rotation = mDefaultRot;
	}

	private void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
		ResetToDefaultView();
	}

	private void UpdateLookVector(Vector3 latestLookVector) {
		mLookDirectionIndex--;
		// The index steps back with wrap-around, so 0 becomes 4 and the new sample overwrites the
		// oldest.
		mLookDirectionIndex = (mLookDirectionIndex + mLookDirectionHistoryLength) % mLookDirectionHistoryLength;
		mLookDirectionHistory[mLookDirectionIndex] = latestLookVector;
		mSmoothedLookVector = Vector3.zero;
		float currentWeight = 0.8f;
		// Each weight is 0.8 of what remains: 0.8, 0.16, 0.032, 0.0064, 0.00128, a total of
		// 0.99968. Dividing by that total gives a weighted average in which the newest sample
		// counts about 80 percent.
		float currentScaleFactor = 1f;
		float runningTotal = 0f;
		for (int iLook = mLookDirectionIndex; iLook < (mLookDirectionIndex + mLookDirectionHistoryLength); iLook++) {
			currentWeight = currentScaleFactor * 0.8f;
			int iHistory = (iLook + mLookDirectionHistoryLength) % mLookDirectionHistoryLength;
			mSmoothedLookVector += mLookDirectionHistory[iHistory] * currentWeight;
			runningTotal += currentWeight;
			currentScaleFactor -= currentWeight;
		}
		mSmoothedLookVector /= runningTotal;
	}
}
