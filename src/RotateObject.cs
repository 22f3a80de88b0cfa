/*
 * Rotates a transform about Axis at Rate degrees per second of SimTime, but only in steps taken at
 * a slightly randomised interval rather than every frame.
 */
using System;
using UnityEngine;

public class RotateObject : MonoBehaviour
{
    public Transform targetTransform;
    public float Rate = 1.0f;
    public Vector3 Axis = Vector3.forward;

    // Interval at which to rotate!
    public float UpdateInterval = 0.0333f;  // @30 fps
    public float IntervalRandomRange = 0.05f;

    private float mInterval;
    private float mNextTime;
    private float mPreviousTime;

    void OnEnable()
    {
        // With the defaults, the interval is picked between 0.0333*0.95 ≈ 0.0316 and 0.0333*1.05 ≈
        // 0.035 seconds.
        mInterval = UnityEngine.Random.Range(UpdateInterval*(1-IntervalRandomRange), UpdateInterval*(1+IntervalRandomRange));
        mNextTime = mPreviousTime = SimTime.time;

        if (targetTransform == null)
            targetTransform = transform;
    }

    void Update()
    {
        if( SimTime.time < mNextTime)
            return ;

        // The step uses the span between the two most recent scheduled times, so the first step
        // after OnEnable rotates by zero.
        float deltaTime = mNextTime - mPreviousTime;
        RotateTransform(targetTransform, deltaTime);

        mPreviousTime = mNextTime;
        mNextTime = SimTime.time + mInterval;
    }

    void RotateTransform(Transform t, float deltaTime)
    {
        t.Rotate( Axis*deltaTime*Rate, Space.Self) ;
    }
}
