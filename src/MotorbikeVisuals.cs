/*
 * Tilts RootTransform to show leaning into turns and wheelies under acceleration. The speed stat
 * cached in OnEntityLinked drives the wheelie target, and the change in heading since the last
 * frame drives the lean target. Both angles ease toward their targets with LerpAngle and are
 * written as local Euler X (wheelie) and Z (lean).
 */
using UnityEngine;
using Holoville.HOTween;
using DarkTonic.MasterAudio;

[RequireComponent(typeof(EntityLink))]
public class MotorbikeVisuals : MonoBehaviour
{
  //
  public Transform   RootTransform;
  //
  public float              WheelieRate              = 2;
  public float              WheelieAngleMultiplier   = 30f;
  public float              WheelieRecoverMultiplier = 2f;
  public AnimationCurve     WheelieCurve;

  public float    MaxLeanAngle            = 30;
  public float    LeanRate                = 0.7f;
  public float    LeanRecoverMultiplier   = 2f;
  public float    LeanAngleThreshold      = 0.1f;

  CStatSpeed      mCachedSpeedStat;
  Vector3         mLastDirection;

  float           mTargetLeanAngle;
  float           mCurrentLeanAngle;
  float           mTargetWheelieAngle;
  float           mCurrentWheelieAngle;

  float           mLastExtraSpeedFraction;
  float           mLastExtraSpeedDelta;

  void Awake()
  {
    // Without a RootTransform the component removes itself, so Update never runs against a null
    // transform.
    if(RootTransform == null) {
      CLog.Warn("no RootTransform on MotorbikeVisuals component, destroying self");
      Destroy(this);
      return;
    }

    mLastDirection = RootTransform.forward;
  }

  void OnEntityLinked(CEntity entity)
  {
    mCachedSpeedStat = entity.StatElement.GetStat<CStatSpeed>();
    mLastExtraSpeedFraction = mCachedSpeedStat;
    mLastExtraSpeedDelta = 0f;
  }

  void Update()
  {
    if (mCachedSpeedStat != null)
    {
      // Extra speed as a fraction of the base: Value 12 with BaseValue 10 gives 0.2.
      float   speedFraction   = (mCachedSpeedStat.Value - mCachedSpeedStat.BaseValue) / mCachedSpeedStat.BaseValue;
      float   deltaFraction   = speedFraction - mLastExtraSpeedFraction;

      // A wheelie is only targeted when the fraction has risen on two frames in a row. The curve
      // value is negated and scaled, so a curve value of 1 gives -30 degrees of X rotation.
      if (deltaFraction > 0f && mLastExtraSpeedDelta > 0f)
        mTargetWheelieAngle = WheelieCurve.Evaluate(speedFraction) * -WheelieAngleMultiplier;
      else
        mTargetWheelieAngle = 0f;

      mLastExtraSpeedFraction = speedFraction;
      mLastExtraSpeedDelta = deltaFraction;
    }

    // Signed yaw, in degrees around world up, between last frame's heading and this frame's.
    float   turnAngle   = CUnityExtensions.AngleDegreesSigned(mLastDirection, RootTransform.forward, Vector3.up);

    float   leanRate    = LeanRate;
    float   wheelieRate = WheelieRate;

    // Any turn above the threshold targets the full MaxLeanAngle against the turn's sign;
    // turnAngle 2 gives -30. With the default 30 this exceeds 1.5, so turning also cancels the
    // wheelie and eases it back twice as fast.
    if (Mathf.Abs(turnAngle) > LeanAngleThreshold)
    {
      mTargetLeanAngle = MaxLeanAngle * (turnAngle > 0 ? -1 : 1);
      if (Mathf.Abs(mTargetLeanAngle) > 1.5f)
      {
        mTargetWheelieAngle = 0f;
        wheelieRate *= WheelieRecoverMultiplier;
      }
    }
    else
    {
      // Going straight targets no lean and recovers at LeanRate times LeanRecoverMultiplier.
      mTargetLeanAngle = 0;
      leanRate *= LeanRecoverMultiplier;
    }

    // The interpolation factor is deltaTime times the rate; at 60 fps with LeanRate 0.7 it is
    // about 0.012 per frame.
    mCurrentLeanAngle = Mathf.LerpAngle(mCurrentLeanAngle, mTargetLeanAngle, SimTime.deltaTime * leanRate);
    // Stored after turnAngle has been read, so the next frame measures only that frame's turn.
    mLastDirection = RootTransform.forward;

    mCurrentWheelieAngle = Mathf.LerpAngle(mCurrentWheelieAngle, mTargetWheelieAngle, SimTime.deltaTime * wheelieRate);

    RootTransform.localRotation = Quaternion.Euler(mCurrentWheelieAngle, 0f, mCurrentLeanAngle);
  }
}
