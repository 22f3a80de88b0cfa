/*
 * Once per frame, after updates, turns this object toward target whenever one is assigned.
 */
using UnityEngine;

public class MegaLookAt : MonoBehaviour {
	public Transform	target;

	void LateUpdate () {
		if ( target ) {
			transform.LookAt(target);
		}
	}
}
