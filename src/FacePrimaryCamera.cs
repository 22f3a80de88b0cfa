/*
 * Turns the object toward the primary camera position, scaled per axis by AllowedForwardScale. For
 * example, (1,0,1) drops the height difference and keeps the object upright. It turns in
 * LateUpdate or Update depending on UseLateUpdate. When bucketed, it only runs on frames where
 * GameHook lets its bucket update.
 */
using UnityEngine;

/// <summary>
/// Makes the owning object face the primary camera at all times.
/// </summary>
public class FacePrimaryCamera : MonoBehaviour {
	public Vector3 AllowedForwardScale = Vector3.one;
	public bool UseLateUpdate = true;
	public bool UseBucketedUpdate = true;

	private const uint mFacePrimaryCameraFrameInterval = 2;

	private Transform mCachedCameraTransform;

	private static uint mOverallFacePrimaryCameraBucket;
	private uint mFacePrimaryCameraBucket;

	private void OnEnable() {
		// OnEnable can run before Start has cached the camera, so only later re-enables snap at
		// once.
		if (mCachedCameraTransform != null) {
			FaceCamera();
		}
	}

	private void Start() {
		mCachedCameraTransform = CameraManager.Instance.GetCameraTransform(eCameraType.Primary);
		FaceCamera();

		ConfigureForPerf();
	}

	private void ConfigureForPerf() {
		// A static counter hands out buckets 1, 0, 1, 0 across instances, splitting them over two
		// frames.
		mOverallFacePrimaryCameraBucket++;
		mOverallFacePrimaryCameraBucket %= mFacePrimaryCameraFrameInterval;
		mFacePrimaryCameraBucket = mOverallFacePrimaryCameraBucket;
	}

	private void Update() {
		if (UseBucketedUpdate && !GameHook.Instance.ShouldBucketUpdate(mFacePrimaryCameraFrameInterval, mFacePrimaryCameraBucket)) {
			return;
		}

		if (!UseLateUpdate) {
			FaceCamera();
		}
	}

	private void LateUpdate() {
		if (UseBucketedUpdate && !GameHook.Instance.ShouldBucketUpdate(mFacePrimaryCameraFrameInterval, mFacePrimaryCameraBucket)) {
			return;
		}

		if (UseLateUpdate) {
			FaceCamera();
		}
	}

	private void FaceCamera() {
		Vector3 forward = Vector3.Scale((mCachedCameraTransform.position - transform.position), AllowedForwardScale);
		transform.rotation = Quaternion.LookRotation(forward);
	}
}
