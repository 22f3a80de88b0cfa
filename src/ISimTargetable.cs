/*
 * Target side of targeting: eligibility checks, object, positions, movement type, reticle scale
 * and waypoints left to goal.
 */
using UnityEngine;

public interface ISimTargetable
{
    bool CanBeTargeted();
    bool CanBeTargetedBy(ISimTargeter targeter);
    GameObject GetGameObject();
    Vector3 GetImpactPoint();
    eEntityMoveType GetMoveType();
    Vector3 GetPosition();
    float GetReticleScaleMultiplier();
    uint GetWaypointsToGoal();
}
