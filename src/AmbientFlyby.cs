/*
 * Plays a child animation at intervals of simulation time. After InitialDelay, each flyby may turn
 * this object to a random yaw from ValidAngles, then shows and plays the animation. It schedules
 * the next flyby a random DelayMin to DelayMax seconds later.
 */
using UnityEngine;

/// <summary>
/// read class definition for details
/// </summary>
public class AmbientFlyby : MonoBehaviour {
	public float InitialDelay;
	public float DelayMin = 5;
	public float DelayMax = 10;
	public float[] ValidAngles;

	private float mNextPlayTime;
	private Animation mAnimation;

	private void Start() {
		mAnimation = GetComponentInChildren<Animation>();

		mNextPlayTime = SimTime.time + InitialDelay;
	}

	private void Update() {
		// Hides the animated object once playback has ended, so it is only visible during a flyby.
		if (mAnimation.isPlaying == false && mAnimation.gameObject.activeSelf) {
			mAnimation.gameObject.SetActive(false);
		}

		if (SimTime.time < mNextPlayTime) {
			return;
		}

		DoFlyby();
	}

	private void DoFlyby() {
		if (ValidAngles.Length > 0) {
			float angle = ValidAngles[Random.Range(0, ValidAngles.Length)];
			transform.rotation = Quaternion.Euler(Vector3.up * angle);
		}

		mAnimation.gameObject.SetActive(true);
		mAnimation.Play();

		mNextPlayTime = SimTime.time + Random.Range(DelayMin, DelayMax);
	}
}
