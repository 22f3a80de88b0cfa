/*
 * W and S change a distance at speed units per second. Each frame that distance is written into a
 * MegaShapeFollow, taken from this object when none is assigned.
 */
using UnityEngine;

public class MegaMovePlayer : MonoBehaviour {
	public MegaShapeFollow follow;
	public float	distance;
	public float	speed = 1.0f;
	
	// Use this for initialization
	void Start () {
		if ( !follow)
			follow = GetComponent<MegaShapeFollow>();

		if ( follow ) {
			// Start switches the follower to Constant mode.
			follow.mode = MegaFollowMode.Constant;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if ( Input.GetKey(KeyCode.W)) {
			distance += (speed * Time.deltaTime);
		}

		if ( Input.GetKey(KeyCode.S)) {
			distance -= (speed * Time.deltaTime);
		}

		if ( follow ) {
			follow.distance = distance;
		}
	}
}
