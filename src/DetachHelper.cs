/*
 * Lets a child object leave its parent while the parent is disabled and return to it later, so
 * particle effects and trails can keep showing in the world. OnParentDisabling unparents the
 * object and stops particle emission. OnParentEnabled reparents it at the parent's origin,
 * restarts the particles and resets the trail.
 */
using UnityEngine;
using System.Collections;

public class DetachHelper : MonoBehaviour
{
    protected TrailRenderer mTrail;
    protected float mTrailTime;

    protected Coroutine mResetTrailCoroutine;

    void Awake()
    {
        mTrail = gameObject.GetComponent<TrailRenderer>();
        if (mTrail != null)
        {
            // Saved so the trail length can be restored after ResetTrails sets it to zero.
            mTrailTime = mTrail.time;
        }
    }

    public void OnParentDisabling()
    {
        if (transform != null)
        {
            transform.parent = null;
        }
        else
        {
            CLog.Error("ERTJ: transform is null on DetachHelper");
        }

        if (GetComponent<ParticleSystem>() != null)
        {
            GetComponent<ParticleSystem>().SetEmissionEnabled(false);
        }
    }

    public void OnParentEnabled(Transform parent)
    {
        transform.parent = parent;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;

        if (GetComponent<ParticleSystem>() != null)
        {
            GetComponent<ParticleSystem>().Clear(true);
            // only start the particles again cause they'll get turned off by then wrapper object receiving the OnENable first.
            GetComponent<ParticleSystem>().SetEmissionEnabled(true);
            GetComponent<ParticleSystem>().Simulate(0, true, true);
            GetComponent<ParticleSystem>().Play();
        }

        if (mTrail != null)
        {
            if (mResetTrailCoroutine != null)
                StopCoroutine(mResetTrailCoroutine);
            // A reset that is already running is stopped first, so it cannot restore the time
            // partway through this new reset.
            mResetTrailCoroutine = StartCoroutine(ResetTrails());
        }
    }

    IEnumerator ResetTrails()
    {
        // A trail time of zero lasts for one frame, and the saved time is restored at the end of
        // that frame.
        mTrail.time = 0;
        yield return new WaitForEndOfFrame();
        mTrail.time = mTrailTime;
    }
}
