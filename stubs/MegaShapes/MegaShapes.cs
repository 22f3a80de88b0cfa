// Stand-in for MegaFiers / MegaShapes: data holders, nothing follows a shape.
using UnityEngine;

public enum MegaFollowMode { Constant }

public class MegaShapeFollow : MonoBehaviour
{
    public float distance;
    public MegaFollowMode mode;
}

public class MegaShapeLoft : MonoBehaviour
{
}
