/*
 * Plays visual damage states as the linked entity's health drops. Each frame, every untriggered
 * state whose threshold the health fraction has reached spawns a looping and a one-shot effect at
 * its anchor, once. Disabling the component destroys the looping effects and re-arms every state.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CDamageStateInfo
{
	public bool Triggered{get; set;}
	public Transform AnchorTransform;
	public float HealthFractionThreshold;
	public GameObject LoopingEffectPrefab;
	public GameObject OneShotEffectPrefab;
}

[RequireComponent(typeof(EntityLink))]
public class EntityDamageStates : MonoBehaviour
{
	public CDamageStateInfo[] DamageStateInfos;

	private List<GameObject> mTriggeredEffectObjects = new List<GameObject>();

	private EntityLink mCachedEntityLink;
	
	private void Start()
	{
		mCachedEntityLink = GetComponent<EntityLink>();
	}
	
	private void OnDisable()
	{
		ResetAll();
	}
	
	private void ResetAll()
	{
		foreach(GameObject o in mTriggeredEffectObjects)
		{
			Destroy(o);
		}
		mTriggeredEffectObjects.Clear();
		
		foreach(CDamageStateInfo info in DamageStateInfos)
		{
			info.Triggered = false;
		}
	}

	// Update is called once per frame
	private void Update()
	{
		float healthFraction = mCachedEntityLink.Entity.GetHealthFraction();
		for(int i = 0; i < DamageStateInfos.Length; i++)
		{
			CDamageStateInfo info = DamageStateInfos[i];
			
			if(info.Triggered) {
				continue;
			}
			// Health equal to the threshold triggers: with threshold 0.5, health 0.5 fires and
			// 0.51 does not.
			if(healthFraction > info.HealthFractionThreshold) {
				continue;
			}
			
			TriggerDamageState(info);
		}
	}
	
	private void TriggerDamageState(CDamageStateInfo info)
	{
		if(info.Triggered) {
			return;
		}
		info.Triggered = true;
		
		mTriggeredEffectObjects.Add(CUtility.InstantiateAsChild(info.LoopingEffectPrefab, info.AnchorTransform));
		// The one-shot effect is not tracked, so ResetAll leaves it in place.
		CUtility.InstantiateAsChild(info.OneShotEffectPrefab, info.AnchorTransform);
	}
}
