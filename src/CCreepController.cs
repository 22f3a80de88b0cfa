/*
 * Moves a creep each fixed step toward a look-ahead point on its lane and slows it while it turns
 * sharply, until it comes within reach of the lane's end. Init records the spawner-to-goal route.
 * OverrideGoalPosition swaps in a route from the current position to any point, and reaching that
 * end does not count as reaching the goal. A throw hands the creep to physics until UpdateFalling
 * lands it, and no steering runs while it falls.
 */
using UnityEngine;

/// <summary>
/// Drives a creep from its spawner to its goal. The route is the straight line between them, and
/// the creep keeps to its lane, a sideways offset from that line, plus its FormationOffset.
/// </summary>
public class CCreepController : CEntityController
{
    private const float mLaneWidth = 1f;
    private const float mLookAheadDistance = 2f;
    private const float mReachedDistance = 0.5f;
    private const float mWaypointSpacing = 1f;
    private const float mTurnDegreesPerMeter = 90f;

    private Vector3 mGoalRouteStart;
    private Vector3 mGoalRouteEnd;
    private Vector3 mRouteStart;
    private Vector3 mRouteEnd;
    private bool mOverridden;
    private bool mReachedGoal;
    private float mHeight;
    private float mLandHeight;
    /// <summary>
    /// Infinity means no speed yet, so through Mathf.Min the first slowdown starts from the full
    /// stat speed.
    /// </summary>
    private float mSpeed = Mathf.Infinity;

    public CCreepController(CEntity controlTarget) : base(controlTarget)
    {
    }

    public CreepSpawner OriginalSpawner { get; protected set; }

    public CreepGoal OriginalGoal { get; protected set; }

    public eRoadLane Lane { get; protected set; }

    public bool OverrideTurningDeceleration { get; set; }

    public void Init(CreepSpawner spawner, CreepGoal goal)
    {
        OriginalSpawner = spawner;
        OriginalGoal = goal;
        Lane = CGame.Instance.CurrentMap.CurrentLane;
        // Air creeps fly at the height they had when Init ran, so the entity must be placed before
        // Init is called.
        mHeight = ControlTarget.GetPosition().y;
        mGoalRouteStart = spawner.WorldSpawnPos;
        mGoalRouteEnd = goal.transform.position;
        ClearOverride();
    }

    public void OverrideGoalPosition(Vector3 goalPosition)
    {
        mOverridden = true;
        mRouteStart = ControlTarget.GetPosition();
        mRouteEnd = goalPosition;
    }

    public void ClearOverride()
    {
        mOverridden = false;
        mRouteStart = mGoalRouteStart;
        mRouteEnd = mGoalRouteEnd;
    }

    public void SetLane(eRoadLane lane)
    {
        Lane = lane;
    }

    /// <summary>
    /// Route points lie every mWaypointSpacing back from the goal; counts those still ahead.
    /// </summary>
    public uint WaypointsToGoal()
    {
        // A distance of 3.5 gives 3.5 / 1 = 3.5, truncated to 3, plus 1 = 4; at the goal the
        // result is 1.
        return (uint)(Mathf.Sqrt(GetRealDistanceToGoalSquared()) / mWaypointSpacing) + 1;
    }

    public float GetRealDistanceToGoalSquared()
    {
        Vector3 start;
        Vector3 end;
        // Measured along the original goal route, so an override does not change it.
        GetLane(mGoalRouteStart, mGoalRouteEnd, out start, out end);
        return (end - ControlTarget.GetPosition()).sqrMagnitude;
    }

    public override void OnOwnerThrown()
    {
        if (!mFalling)
        {
            // Only the first throw records the landing height; a throw while the creep is already
            // falling keeps that height.
            mLandHeight = ControlTarget.GetPosition().y;
        }
        mFalling = true;
    }

    public override void OnFixedUpdate()
    {
        if (mFalling)
        {
            UpdateFalling();
            return;
        }

        // Once the goal is reached the creep stops steering for good, though a throw still makes
        // it fall.
        if (mReachedGoal || ControlTarget.IsAttached || ControlTarget.IsStunned())
        {
            return;
        }

        Vector3 start;
        Vector3 end;
        GetLane(mRouteStart, mRouteEnd, out start, out end);

        Vector3 position = ControlTarget.GetPosition();
        if ((end - position).sqrMagnitude < mReachedDistance * mReachedDistance)
        {
            // The end of an overridden route only stops the creep, which waits there until
            // ClearOverride restores the goal route.
            if (!mOverridden)
            {
                mReachedGoal = true;
                ControlTarget.OnReachedGoal();
            }
            return;
        }

        // Steer for a point on the lane a little ahead of the creep, so it joins its lane.
        Vector3 route = end - start;
        Vector3 routeDir = route.normalized;
        // Projects the creep onto the lane and looks 2 ahead, capped at the lane's end. With start
        // (0,0,0), end (10,0,0) and the creep at (3,0,1), along is 5 and the aim point is (5,0,0),
        // so the heading pulls the creep back onto the lane while it moves on.
        float along = Mathf.Min(Vector3.Dot(position - start, routeDir) + mLookAheadDistance, route.magnitude);
        Vector3 heading = (start + routeDir * along - position).normalized;

        Vector3 flatHeading = new Vector3(heading.x, 0f, heading.z);
        Vector3 flatForward = ControlTarget.GetForwardVector();
        flatForward.y = 0f;

        float maxSpeed = ControlTarget.StatElement.GetStatValue<CStatSpeed>();
        CEntityProto proto = ControlTarget.GetProto();
        if (!OverrideTurningDeceleration && Vector3.Angle(flatForward, flatHeading) > proto.TurningDecelerationThreshold)
        {
            // Past the angle threshold, speed drops each step by TurningDecelerationRate times the
            // step time, never below 0: at speed 4, rate 8 and a step of 0.02 it becomes 3.84.
            // Within the threshold it returns at once to full stat speed.
            mSpeed = Mathf.Max(0f, Mathf.Min(mSpeed, maxSpeed) - proto.TurningDecelerationRate * SimTime.deltaFixedTime);
        }
        else
        {
            mSpeed = maxSpeed;
        }

        ControlTarget.SetPosition(position + heading * mSpeed * SimTime.deltaFixedTime);

        // Skipped for a vertical or zero heading, which has no look rotation.
        if (flatHeading.sqrMagnitude > 0f)
        {
            // Turns at most 90 degrees per meter covered at full speed: speed 4 over a 0.02 step
            // allows 7.2 degrees.
            ControlTarget.SetRotation(Quaternion.RotateTowards(ControlTarget.GetRotation(),
                Quaternion.LookRotation(flatHeading), SimTime.deltaFixedTime * maxSpeed * mTurnDegreesPerMeter));
        }
    }

    /// <summary>
    /// The lane between two route points: shifted sideways by the lane and the formation offset,
    /// and for Air creeps held at their spawn height.
    /// </summary>
    private void GetLane(Vector3 routeStart, Vector3 routeEnd, out Vector3 start, out Vector3 end)
    {
        if (ControlTarget.GetMoveType() == eEntityMoveType.Air)
        {
            routeStart.y = mHeight;
            routeEnd.y = mHeight;
        }

        Vector3 flatDir = routeEnd - routeStart;
        flatDir.y = 0f;
        flatDir = flatDir.normalized;

        // Cross(up, flatDir) points to the right of travel, so a lane one value above Center
        // shifts 1 unit right and one value below shifts 1 unit left.
        Vector3 offset = Vector3.Cross(Vector3.up, flatDir) * (((int)Lane - (int)eRoadLane.Center) * mLaneWidth);
        if (flatDir.sqrMagnitude > 0f)
        {
            // FormationOffset is in route space, with x sideways and z along the route.
            offset += Quaternion.LookRotation(flatDir) * FormationOffset;
        }

        start = routeStart + offset;
        end = routeEnd + offset;
    }

    /// <summary>
    /// Physics moves a thrown creep; it lands once it comes back down to the height it was thrown
    /// from.
    /// </summary>
    private void UpdateFalling()
    {
        Rigidbody body = ControlTarget.ObjectLink.GetComponent<Rigidbody>();
        Vector3 position = ControlTarget.GetPosition();
        // Waits until the body is moving down and has dropped to the landing height, so the rising
        // part of the arc is ignored.
        if (body.velocity.y >= 0f || position.y > mLandHeight)
        {
            return;
        }

        position.y = mLandHeight;
        ControlTarget.SetPosition(position);
        body.velocity = Vector3.zero;
        body.isKinematic = true;
        body.useGravity = false;
        mFalling = false;

        string landedPrefabName = ControlTarget.GetProto().LandedPrefabName;
        if (!string.IsNullOrEmpty(landedPrefabName))
        {
            TrashMan.spawn(CResourceCache.Load(landedPrefabName) as GameObject, position, ControlTarget.GetRotation());
        }
    }
}
