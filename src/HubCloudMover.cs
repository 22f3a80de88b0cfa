/*
 * Spins a group of clouds about a random axis at a random speed, with every child raised to the
 * same random height. Rotation only runs on frames where GameHook's bucketing lets this object's
 * bucket through.
 */
using UnityEngine;

public class HubCloudMover : MonoBehaviour
{
  //
  public float HeightMin = 120;
  public float HeightMax = 170;
  public float SpeedMin = 0.2f;
  public float SpeedMax = 0.5f;
  //
  float mHeight;
  float mSpeed;
  Vector3 mRotationAxis;
  //
  static uint   mOverallPerfBucket;
  uint   mPerfBucket;
  static uint   mPerfFrameInterval   = 3;

  private void Awake()
  {
    mHeight = Random.Range(HeightMin, HeightMax);
    for (int i = 0; i < transform.childCount; ++i)
    {
      Transform child = transform.GetChild(i);
      child.localPosition = Vector3.up * mHeight;
    }
    mSpeed = Random.Range(SpeedMin, SpeedMax);
    // A random unit vector, so each group tilts differently.
    mRotationAxis = Random.onUnitSphere;
  }

  /// <summary>
  /// Hands out buckets round-robin through the shared static counter (1, 2, 0, 1, ...); until this
  /// runs, mPerfBucket stays 0.
  /// </summary>
  void ConfigureForPerf()
  {
    mOverallPerfBucket++;
    mOverallPerfBucket %= mPerfFrameInterval;
    mPerfBucket = mOverallPerfBucket;
  } 

  void Update()
  {
    if(!GameHook.Instance.ShouldBucketUpdate(mPerfFrameInterval, mPerfBucket))
      return;

    // Transform.Rotate takes degrees, so the spin is mSpeed times the frame delta in degrees on
    // each update that runs.
    transform.Rotate(mRotationAxis, SimTime.deltaTime * mSpeed);
  }
}
