/*
 * A spawn waypoint that works out a world spawn position, plays an optional effect and hides
 * listed objects when something spawns. On map reset it shows those objects again, then clears the
 * activation count in CreepWaypoint.
 */
using UnityEngine;

/* CreepSpawner.cs
 * a waypoint that's on the back shoulder of the map, creeps spawn here
 */
public class CreepSpawner : CreepWaypoint
{
	public int SpawnCategory = 0;
	public Vector3 SpawnOffset = new Vector3(0, 0.2f, 0);
	
	public GameObject SpawnEffectPrefab;
	
	public GameObject[] ObjectsToHideOnSpawn;
	
	protected Vector3 mWorldSpawnPos;
	public Vector3 WorldSpawnPos {
		get{
			return mWorldSpawnPos;
		}
	}
	
	private void OnEnable()
	{
		// Worked out only on enable, so moving the spawner later does not change WorldSpawnPos
		// until it is re-enabled; an unrotated spawner at (5,0,3) with the default offset gives
		// (5,0.2,3).
		mWorldSpawnPos = transform.position + transform.rotation * SpawnOffset;
	}
	
	private void OnDrawGizmosSelected()
	{
		Vector3 center = transform.position + 0.5f * Vector3.up;
		Gizmos.color = Color.blue;
		Gizmos.DrawWireCube(center, Vector3.one);
		
		Gizmos.color = Color.cyan;
		Gizmos.DrawWireCube(center, 0.8f * Vector3.one);
		
		Gizmos.DrawRay(center, transform.forward);
	}
	
	public void OnSpawned()
	{
		if(SpawnEffectPrefab != null)
		{
			TrashMan.spawn(SpawnEffectPrefab, transform.position, transform.rotation);
		}
		
		for(int i = 0; i < ObjectsToHideOnSpawn.Length; i++)
		{
			ObjectsToHideOnSpawn[i].SetActive(false);
		}
	}
	
	public override void OnMapReset()
	{
		for(int i = 0; i < ObjectsToHideOnSpawn.Length; i++)
		{
			ObjectsToHideOnSpawn[i].SetActive(true);
		}
		
		base.OnMapReset();
	}
}
