/*
 * Draws every child line renderer from this object to EndPointTransform each frame and turns the
 * object to face it. Once the target is gone, the whole object is destroyed. When
 * ManageEndPointTransform is set, destroying the beam also destroys the target's object.
 */
using UnityEngine;

public class BeamFX : MonoBehaviour
{
	public Transform EndPointTransform;
	public bool ManageEndPointTransform;

	private LineRenderer[] mLineRenderers;

	// Use this for initialization
	void Start ()
	{
		mLineRenderers = GetComponentsInChildren<LineRenderer>();

		for(int i = 0; i < mLineRenderers.Length; i++)
		{
			// Positions are written from world coordinates, so local-space renderers are switched
			// over.
			if(!mLineRenderers[i].useWorldSpace)
			{
				CLog.Warn("line renderer on {0} not set to use world space, fixing", name);
				mLineRenderers[i].useWorldSpace = true;
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(EndPointTransform == null)
		{
			Destroy(gameObject);
			return;
		}

		for(int i = 0; i < mLineRenderers.Length; i++)
		{
			mLineRenderers[i].SetPosition(0, transform.position);
			mLineRenderers[i].SetPosition(1, EndPointTransform.position);
		}

		transform.rotation = Quaternion.LookRotation((EndPointTransform.position - transform.position).normalized);
	}

	void OnDestroy()
	{
		if(ManageEndPointTransform && EndPointTransform != null)
		{
			Destroy(EndPointTransform.gameObject);
		}
	}
}
