/*
 * Shows ShowHideObjects only while the current map's state is one of ActiveMapStates, and hides
 * them at start. Update checks the state each frame, and SetActive toggles the objects only when
 * the wanted state differs from mActive.
 */
using UnityEngine;

public class MapStateShowHideHelper : MonoBehaviour
{
    public eMapState[] ActiveMapStates;
    public GameObject[] ShowHideObjects;

    protected bool mActive;

    // Use this for initialization
    void Start()
    {
        // Start in off state
        SetActive(false, true);
    }

    protected virtual void Update()
    {
        // Are we currently active?
        if ((CGame.Instance.CurrentMap != null) && (ActiveMapStates.Length > 0))
        {
            eMapState curState = CGame.Instance.CurrentMap.State;
            bool activated = false;
            for (int i = 0; i < ActiveMapStates.Length; ++i)
            {
                if (curState == ActiveMapStates[i])
                {
                    SetActive(true, false);
                    activated = true;
                    break;
                }
            }
            if (!activated)
            {
                SetActive(false, false);
            }
        }
    }

    private void SetActive(bool active, bool force)
    {
        // The forced call from Start sets the objects even though mActive already starts false.
        if (!force)
        {
            if (active == mActive)
            {
                return;
            }
        }

        mActive = active;

        for( int i=0; i<ShowHideObjects.Length; ++i)
        {
            ShowHideObjects[i].SetActive(mActive);
        }
    }
}
