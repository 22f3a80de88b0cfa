// Stand-in for the Bezier spline scripts (BezierSpline, SplineWalker), written from their callers: a spline of cubic
// Bezier pieces through local control points, and a walker that moves along its spline over a duration, looping.
using UnityEngine;

public class BezierSpline : MonoBehaviour
{
    // Piece i runs from point 3i to point 3i+3, shaped by the two points between.
    public Vector3[] points;

    // The world position at t from 0 (the first point) to 1 (the last).
    public Vector3 GetPoint(float t)
    {
        int pieces = (points.Length - 1) / 3;
        float at = Mathf.Clamp01(t) * pieces;
        int i = Mathf.Min((int)at, pieces - 1);
        float u = at - i, v = 1 - u;
        Vector3 p = v * v * v * points[3 * i] + 3 * v * v * u * points[3 * i + 1] + 3 * v * u * u * points[3 * i + 2] + u * u * u * points[3 * i + 3];
        return transform.TransformPoint(p);
    }
}

public class SplineWalker : MonoBehaviour
{
    public BezierSpline spline;
    public float duration = 60;

    float mProgress;

    void Update()
    {
        if (spline == null)
        {
            return;
        }
        mProgress = (mProgress + Time.deltaTime / duration) % 1;
        transform.position = spline.GetPoint(mProgress);
    }
}
