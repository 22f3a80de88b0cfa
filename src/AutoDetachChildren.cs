using UnityEngine;
using System.Collections.Generic;

public class AutoDetachChildren : MonoBehaviour
{
    private List<DetachHelper> mDetachHelpers = new List<DetachHelper>();
    
	// Use this for initialization
	public void Awake ()
    {
        mDetachHelpers.AddRange(GetComponentsInChildren<DetachHelper>(true));
	}

    public void PreDisable()
    {
        // detach all the detach helpers - this will place them in the 'world' (our parent will originally be this GO)
        for (int i = 0; i < mDetachHelpers.Count; ++i)
        {
            if (mDetachHelpers[i] == null)
            {
                CLog.Error("ERTJ: mDetachHelpers[{0}] is null for {1}", i, gameObject.name);
            }
            else
            {
                mDetachHelpers[i].OnParentDisabling();
            }
        }
    }	

    public void OnEnable()
    {
        // move back to our original pose
        for (int i = 0; i < mDetachHelpers.Count; ++i)
        {
            if (mDetachHelpers[i] == null)
                continue;
            mDetachHelpers[i].OnParentEnabled(transform);
            mDetachHelpers[i].gameObject.SetActive(true);
        }
    }

    public void OnDestroy()
    {
        for (int i = 0; i < mDetachHelpers.Count; ++i)
        {
            if (mDetachHelpers[i] != null)
                GameObject.Destroy(mDetachHelpers[i].gameObject);
        }
        mDetachHelpers.Clear();
    }
}
