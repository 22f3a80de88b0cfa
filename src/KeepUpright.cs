using UnityEngine;

/// <summary>
/// This component forces an object to always remain upright, even though it's parents might be changing rotation
/// </summary>
public class KeepUpright : MonoBehaviour
{
    public bool LockRotation = false ;
    private Vector3 mInitialForward;
    private Vector3 mScaleVector = new Vector3(1.0f,0.0f,1.0f);

	// Use this for initialization
	void Start ()
    {
        mInitialForward = transform.forward ;
	}
	
	void LateUpdate ()
    {
	    // as part of LateUpdate because this has to happen after all other objects that might change the parent's rotation

        if(transform.hasChanged)
        {
            if(LockRotation)
            {
                transform.rotation = Quaternion.LookRotation(Vector3.Scale(mInitialForward,mScaleVector)) ;
            }
            else
            {
                transform.rotation = Quaternion.LookRotation(Vector3.Scale(transform.forward, mScaleVector));
            }
        }
	}
}
