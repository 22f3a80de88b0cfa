/*
 * Drives a recoil kick on a launch point's visual. Setup builds a reusable two-step HOTween
 * sequence from the visual's current local position, and DoRecoil replays it on each shot, so
 * Setup must run first and while the visual sits at its rest position.
 */
using System;
using Holoville.HOTween;
using UnityEngine;

[Serializable]
public class CLaunchPointInfo
{
    public Transform    LaunchOrigin;
    public Transform    LaunchVisual;
    public float        RecoilDistance = 0.1f;
    public float        RecoilDurationIn = 0.1f;
    public float        RecoilDurationOut = 0.1f;

    private  Sequence   mRecoilSequence;

    public CLaunchPointInfo()
    {
    }

    public void Setup()
    {
        if (LaunchVisual == null)
        {
            return;
        }
        
        Vector3 baseLocal = LaunchVisual.localPosition;
        Vector3 localForward = LaunchVisual.localRotation * Vector3.forward;
        // The offset runs backwards along the visual's own forward in parent space. For example,
        // at rest (0,0,0) facing +Z with RecoilDistance 0.1, the kick moves it to (0,0,-0.1).
        Vector3 kickedLocal = baseLocal - (RecoilDistance * localForward);
        // AutoKill(false) keeps the sequence alive after it completes, so DoRecoil can Restart it
        // on every shot.
        mRecoilSequence = new Sequence(new SequenceParms().AutoKill(false));
        mRecoilSequence.Append(HOTween.To(LaunchVisual.transform, RecoilDurationIn, new TweenParms().Prop("localPosition", kickedLocal)));
        mRecoilSequence.Append(HOTween.To(LaunchVisual.transform, RecoilDurationOut, new TweenParms().Prop("localPosition", baseLocal)));
    }

    public void DoRecoil()
    {
        if (LaunchVisual == null)
        {
            return;
        }
        
        mRecoilSequence.Restart();
    }
}
