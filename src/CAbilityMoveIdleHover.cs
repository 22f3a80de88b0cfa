/*
 * Makes an owner hover idly in place. HOTween drives the TweenedPosition and TweenedRotation
 * properties toward random nearby points and random headings. OnFixedUpdate writes those values to
 * the owner and adds a vertical sine bob whose weight ramps in after execution starts. When the
 * owner is selected, the rotation instead turns quickly toward the primary camera, at most once
 * every 20 seconds, and a sound plays. New targets are picked when their recalculation times pass,
 * and each tween lasts until the next pick.
 */
using System;

using Holoville.HOTween;
using DarkTonic.MasterAudio;

using UnityEngine;

public class CAbilityMoveIdleHover : CAbility
{
    private float mAmplitude;
    private float mFrequency;

    private Vector3 mStartingPosition;
    private Quaternion mStartingRotation;

    private Vector3 mTargetPosition;
    private float mPositionRecalcTime;
    private Tweener mPositionTweener;

    private float mSineWeight;

    private Quaternion mTargetRotation;
    private float mRotationRecalcTime;
    private Tweener mRotationTweener;

    private bool mPlayerLookingAtOwner = false;
    private bool mLookingAtPlayer = false;
    private float mNextLookAtPlayerTime;

    public CAbilityMoveIdleHover(CAbilityMoveIdleHoverProto proto, CAbilityElement ownerElement)
        : base(proto, ownerElement)
    {
        // Each instance draws its own bob height and angular frequency in radians per second; a
        // frequency of 0.4 repeats the bob about every 15.7 seconds.
        mAmplitude = UnityEngine.Random.Range(0.1f, 0.15f);
        mFrequency = UnityEngine.Random.Range(0.3f, 0.5f);
    }

    /// <summary>
    /// HOTween sets these by property name, so renaming them breaks the tweens in OnExecute.
    /// </summary>
    public Vector3 TweenedPosition { get; set; }
    public Quaternion TweenedRotation { get; set; }

    public CAbilityMoveIdleHoverProto GetProto()
    {
        return mProto as CAbilityMoveIdleHoverProto;
    }

    protected override void OnStartExecute()
    {
        mStartingPosition = OwnerEntity.GetPosition();
        TweenedPosition = mStartingPosition;
        mStartingRotation = OwnerEntity.GetRotation();
        TweenedRotation = mStartingRotation;

        mSineWeight = 0;

        base.OnStartExecute();
    }

    protected override void OnExecute()
    {   // Do this in OnExecute so that we don't get any sound if the ability is destroyed.
        // The recalc time starts at zero, so the first execute picks a target at once, and each
        // tween lasts exactly until the next recalc.
        if (SimTime.time >= mPositionRecalcTime)
        {
            CalcNewTargetPosition();
            if (mPositionTweener != null)
            {
                HOTween.Kill(mPositionTweener);
            }
            mPositionTweener = HOTween.To(this, mPositionRecalcTime - SimTime.time,
                                "TweenedPosition", mTargetPosition, false, EaseType.EaseInOutCubic, 0);
        }

        bool playerNowLooking = false;
        Selectable selectableComponent = OwnerEntity.ObjectLink.SelectableComponent;
        if (selectableComponent != null && selectableComponent.Selected)
        {   // The local human player is selecting this drone.
            playerNowLooking = true;
        }

        mPlayerLookingAtOwner = playerNowLooking;
        // Turning to the player needs both selection and an elapsed 20-second cooldown.
        bool bLookAtPlayer = mPlayerLookingAtOwner && SimTime.time >= mNextLookAtPlayerTime;
        if (SimTime.time >= mRotationRecalcTime || bLookAtPlayer)
        {
            CalcNewTargetRotation();
            if (mRotationTweener != null)
            {
                HOTween.Kill(mRotationTweener);
            }

            float rotationTime = mRotationRecalcTime - SimTime.time;
            if (bLookAtPlayer)
            {   // Hurry up and turn around!
                // Example: a 6-second rotation window shrinks to 0.6 seconds.
                rotationTime /= 10;
            }

            mRotationTweener = HOTween.To(this, rotationTime,
                                "TweenedRotation", mTargetRotation, false, EaseType.EaseInOutQuad, 0);
        }

        base.OnExecute();
    }

    public override void OnFixedUpdate()
    {
        if (State == eAbilityState.Executing)
        {
            // The weight rises by the fixed step each tick and caps at 1, so the bob fades in over
            // about one second of sim time and is half as tall at the halfway point.
            mSineWeight = Mathf.Clamp01(mSineWeight + SimTime.deltaFixedTime);
            float yOffset = mSineWeight * mAmplitude * Mathf.Sin(SimTime.time * mFrequency);
            // The tween carries the drift, and the bob is added on top rather than tweened.
            OwnerEntity.SetPosition(TweenedPosition + Vector3.up * yOffset);
            OwnerEntity.SetRotation(TweenedRotation);
        }

        base.OnFixedUpdate();
    }

    private void CalcNewTargetPosition()
    {
        mTargetPosition = mStartingPosition + 0.9f * UnityEngine.Random.insideUnitSphere;
        // Blending 30/70 with the start pulls the point inward, so it lies within 0.63 units of
        // the start (0.7 × 0.9).
        mTargetPosition = mStartingPosition * 0.3f + mTargetPosition * 0.7f;
        mPositionRecalcTime = SimTime.time + UnityEngine.Random.Range(1f, 6f);
    }

    private void CalcNewTargetRotation()
    {
        if (mPlayerLookingAtOwner && SimTime.time >= mNextLookAtPlayerTime)
        {
            mTargetRotation = Quaternion.LookRotation((CameraManager.Instance.GetCameraTransform(eCameraType.Primary).position - OwnerEntity.GetPosition()).normalized);
            // The 20-second cooldown limits how often the owner turns to the camera and plays the
            // sound.
            mNextLookAtPlayerTime = SimTime.time + 20;
            MasterAudio.PlaySound3DAtTransformAndForget("drone look at player", OwnerEntity.GetGameObject().transform);
        }
        else
        {
            Vector2 randomXZDir = UnityEngine.Random.insideUnitCircle;
            randomXZDir.Normalize();
            // The horizontal part has unit length and the vertical part is at most 0.3, so the
            // tilt is at most about 17 degrees.
            Vector3 targetLook = new Vector3(randomXZDir.x, UnityEngine.Random.Range(-0.3f, 0.3f), randomXZDir.y);
            mTargetRotation = Quaternion.LookRotation(targetLook);
        }

        // Both branches schedule the next pick 4 to 8 seconds ahead.
        mRotationRecalcTime = SimTime.time + UnityEngine.Random.Range(4f, 8f);
    }

    protected override void OnEndExecute()
    {
        // Stops both tweens so they no longer write the properties after execution ends.
        HOTween.Kill(mPositionTweener);
        HOTween.Kill(mRotationTweener);
        base.OnEndExecute();
    }
}

[Serializable]
public class CAbilityMoveIdleHoverProto : CAbilityProto
{
    public CAbilityMoveIdleHoverProto() { }

    public override CAbility Create(CAbilityElement ownerElement)
    {
        return new CAbilityMoveIdleHover(this, ownerElement);
    }
}
