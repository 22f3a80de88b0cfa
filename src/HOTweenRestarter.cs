/*
 * Restarts every tweener generated by the attached HOTweenComponent each time this object is
 * enabled. It does nothing when there are none and removes itself if the component is missing.
 */
using UnityEngine;

// restarts all HOTweens when this object is enabled
[RequireComponent(typeof(HOTweenComponent))]
public class HOTweenRestarter : MonoBehaviour
{
	private HOTweenComponent mTweenComponent;
	
	private void Awake()
	{
		mTweenComponent = GetComponent<HOTweenComponent>();
	}
	
	private void OnEnable()
	{
		if(mTweenComponent == null)
		{
			Destroy(this);
			return;
		}
		
		if(mTweenComponent.generatedTweeners == null || mTweenComponent.generatedTweeners.Count == 0) {
			return;
		}
		
		for(int i = 0; i < mTweenComponent.generatedTweeners.Count; i++)
		{
			mTweenComponent.generatedTweeners[i].Restart();
		}
	}
}
