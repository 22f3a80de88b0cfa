/*
 * Counts the waves that use this waypoint, showing its child indicators while the count is above
 * zero and hiding them when it drops to zero or below or when the map resets.
 */
using UnityEngine;

public class CreepWaypoint : MonoBehaviour
{
	public eEntityMoveType EntityMoveType;
	
	WaypointActiveIndicator[] mIndicators;
	int mActivationCount = 0;
	
	private void Start()
	{
		mIndicators = GetComponentsInChildren<WaypointActiveIndicator>(true);
	}
	
	public void OnActivatedByWave(int increment = 1)
	{
		if(mActivationCount == 0)
		{
			// only show this indicator when at least one wave depends on this spawn point
			SetIndicatorsActivated(true);
		}
		
		mActivationCount += increment;
	}
	
	public void OnWaveEnded()
	{
		// Each call removes only one, so an activation with increment 3 needs three calls before
		// the indicators hide.
		mActivationCount--;
		if(mActivationCount <= 0)
		{
			SetIndicatorsActivated(false);
		}
	}
	
	private void SetIndicatorsActivated(bool activated)
	{
		for(int i = 0; i < mIndicators.Length; i++)
		{
			mIndicators[i].SetActivated(activated);
		}
	}
	
	public virtual void OnMapReset()
	{
		mActivationCount = 0;
		SetIndicatorsActivated(false);
	}
}
