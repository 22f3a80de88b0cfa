// Stand-in for RuntimeMeshCombiner: an empty component (meshes are not combined here).
using UnityEngine;

public class RuntimeMeshCombiner : MonoBehaviour
{
}
