// Stand-in for the Bezier spline scripts (BezierSpline, SplineWalker): data holders, no path is walked.
using UnityEngine;

public class BezierSpline : MonoBehaviour
{
}

public class SplineWalker : MonoBehaviour
{
    public BezierSpline spline;
}
