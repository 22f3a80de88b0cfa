using UnityEngine;

/* CreepGoal.cs
 * a waypoint that's an exit for the map
 */
public class CreepGoal : CreepWaypoint
{
	public int GoalCategory = 0;
	
	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		Vector3 center = transform.position;
		Gizmos.DrawWireSphere(center, 1f);
	}
}
