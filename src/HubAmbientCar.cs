/*
 * Turns an object that something else moves to face its motion each physics step. Each step it
 * turns 10 percent of the way toward the direction of travel, with up pointing away from
 * PlanetTransform, or away from the world origin when it is unset.
 */
using UnityEngine;

/// <summary>
/// read class definition for details
/// </summary>
public class HubAmbientCar : MonoBehaviour {
	public Transform PlanetTransform;

	private Vector3 mPreviousPosition;

	private void FixedUpdate() {
		// Steps with no movement are skipped, so the car keeps its heading while stopped.
		if (mPreviousPosition == transform.position) {
			return;
		}

		Vector3 direction = transform.position - mPreviousPosition;

		Vector3 upV = transform.position;
		if (PlanetTransform != null) {
			upV -= PlanetTransform.position;
		}

		transform.rotation = Quaternion.LookRotation(Vector3.Slerp(transform.forward, direction, 0.1f), upV);

		mPreviousPosition = transform.position;
	}
}
