/*
 * Steers its entity each fixed step toward a fixed point, toward another entity, or after another
 * entity at an offset. MoveTo, MoveToEntity and FollowEntity each call Reset first, so only one
 * movement order is active at a time, and a replaced order's callback is dropped without being
 * invoked. OnFixedUpdate moves and turns the entity, then reports arrival once through the
 * callback with true, or failure with false if the target entity dies. The other virtual hooks are
 * empty here for subclasses to fill.
 */
using System;
using UnityEngine;

public class CEntityController {
    private bool mMovingToPosition;
    private bool mFollowEntity;
    private bool mReachedTarget;
    private Vector3 mTargetPosition;
    private Vector3 mFollowOffset;
    private CEntity mTargetEntity;
    private Action<bool> mMovementCallback;

    protected bool mFalling = false;

    public CEntityController(CEntity controlTarget) {
        ControlTarget = controlTarget;
        CurrentTarget = null;
    }

    public CEntity ControlTarget { get; protected set; }

    public ISimTargetable CurrentTarget { get; protected set; }

    public Vector3 FormationOffset { get; set; }

    public bool Falling { get { return mFalling; } }

    /// <summary>
    /// Clears every movement field but leaves mFalling and CurrentTarget as they are.
    /// </summary>
    protected virtual void Reset() {
        mMovingToPosition = false;
        mFollowEntity = false;
        mReachedTarget = false;
        mTargetPosition = Vector3.zero;
        mFollowOffset = Vector3.zero;
        mTargetEntity = null;
        mMovementCallback = null;
    }

    public virtual void Cleanup() { }

    public virtual void OnUpdate() {}

    public virtual void OnFixedUpdate() {
        if(mMovingToPosition) {
            Vector3 curTargetPos;
            if (mTargetEntity != null) {
                curTargetPos = mTargetEntity.GetPosition();
                if(mFollowEntity) {
                    curTargetPos += mFollowOffset;
                }

                // A dead target ends the order and reports false before any movement happens this
                // step.
                if(mTargetEntity.Dead) {
                    mMovingToPosition = false;
                    mTargetEntity = null;
                    if (mMovementCallback != null) {
                        mMovementCallback(false);
                    }
                    return;
                }
            } else {
                curTargetPos = mTargetPosition;
            }

            var dir = curTargetPos - ControlTarget.GetPosition();

            var distSqr = dir.sqrMagnitude;
            if(distSqr > 0.1f) {
                var speed = ControlTarget.StatElement.GetStatValue<CStatSpeed>();

                // Inside a squared distance of 3 the speed scales down linearly with it: at
                // distSqr 1.5 the entity moves at half speed, easing into the target.
                if (distSqr < 3) speed *= (distSqr / 3f);

                var newDir = dir.normalized;
                var newPos = ControlTarget.GetPosition() + (newDir * SimTime.deltaFixedTime * speed);
                ControlTarget.SetPosition(newPos);

                var curForward = newDir;
                curForward.y = 0;

                // A target straight above or below leaves no horizontal component, so the entity's
                // current forward is used as the base for the turn instead.
                if (Mathf.Approximately(curForward.sqrMagnitude, 0)) {
                    curForward = ControlTarget.GetForwardVector();
                    curForward.y = 0;
                }

                curForward = curForward.normalized;

                // Bends the flattened heading at most 30 degrees toward the true direction, then
                // turns the rotation toward it by deltaFixedTime × speed × 90 degrees per step, so
                // faster entities also turn faster.
                newDir = Vector3.RotateTowards(curForward, newDir, (30.0f * Mathf.Deg2Rad), 0f);
                
                ControlTarget.SetRotation(Quaternion.RotateTowards(ControlTarget.GetRotation(), Quaternion.LookRotation(newDir), SimTime.deltaFixedTime * speed * 90f));
            }

            if(!mReachedTarget) {
                dir = ControlTarget.GetPosition() - curTargetPos;
                // Following counts as arrived within a squared distance of 3 and keeps moving
                // afterwards, while plain moves need 0.1 and then stop. mReachedTarget makes the
                // true callback fire only once per order.
                if (dir.sqrMagnitude < (mFollowEntity ? 3f : 0.1f)) {
                    if (!mFollowEntity) {
                        mMovingToPosition = false;
                        mTargetEntity = null;
                    }

                    if (mMovementCallback != null) {
                        mMovementCallback(true);
                    }

                    mReachedTarget = true;
                }
            }
        }
    }

    public virtual void OnLateUpdate() {}
    public virtual void OnOwnerAttached(CEntity attachedTo) {}
    public virtual void OnOwnerDetached() {}
    public virtual void OnOwnerThrown() {}

    public virtual void SetTarget(ISimTargetable target) {
        if (CurrentTarget == target) return;

        CurrentTarget = target;
    }

    public virtual void MoveTo(Vector3 targetPos, Action<bool> movementCallback = null) {
        Reset();

        mTargetPosition = targetPos;
        mMovingToPosition = true;
        mMovementCallback = movementCallback;
    }

    public virtual void MoveToEntity(CEntity targetEntity, Action<bool> movementCallback = null) {
        Reset();

        mTargetEntity = targetEntity;
        mMovingToPosition = true;
        mMovementCallback = movementCallback;
    }

    public virtual void FollowEntity(CEntity targetEntity, Vector3 offset, Action<bool> movementCallback = null) {
        Reset();

        mTargetEntity = targetEntity;
        mMovingToPosition = true;
        mFollowOffset = offset;
        mMovementCallback = movementCallback;
        mFollowEntity = true;
    }

    public virtual void StopFollowingEntity() {
        Reset();
    }

    public virtual bool IsAirborne() {
        return mFalling;
    }
}
