/*
 * Each frame turns this object to face TargetTransform, and does nothing while no target is set.
 */
using UnityEngine;

public class LookAtTransform : MonoBehaviour
{
    public Transform TargetTransform;

    void Start()
    {
    }

    void Update()
    {
        if(TargetTransform != null)
        {
            Vector3 toTarget = TargetTransform.position - transform.position;
            transform.rotation = Quaternion.LookRotation(toTarget.normalized);
        }
    }
}
