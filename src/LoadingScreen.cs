/*
 * Loads the scene named by GameHook in the background and keeps the loading screen up for at least
 * MinLoadingScreenDuration seconds. Once that time has passed and progress exceeds 0.85, it fades
 * out, lets the scene activate, notifies GameHook and turns itself off.
 */
using System;
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;
using Random = UnityEngine.Random;

public class LoadingScreen : MonoBehaviour
{
    public float FadeDuration = 0.25f ;
    public float MinLoadingScreenDuration = 1.5f;
    
    /// <summary>
    /// Infinity until Start sets it, so Update can never finish a load before the load has begun.
    /// </summary>
    private float mAllowedLoadCompleteTime = Mathf.Infinity;

    private AsyncOperation mSceneLoadOperation;
    private bool mFinishingLoad;

	// Use this for initialization
	void Start ()
    {
        mAllowedLoadCompleteTime = Time.realtimeSinceStartup + MinLoadingScreenDuration;
        Application.backgroundLoadingPriority = ThreadPriority.Normal ;
        mSceneLoadOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(GameHook.Instance.NextLoadSceneName);
        mSceneLoadOperation.allowSceneActivation = false ;
    }
	
	// Update is called once per frame
	void Update ()
    {
	    if( mFinishingLoad)
        {
            return;
        }

        if(Time.realtimeSinceStartup < mAllowedLoadCompleteTime)
        {
            return;
        }

        if( string.IsNullOrEmpty( GameHook.Instance.NextLoadSceneName ))
        {
            CLog.Error("no next scene while trying to load");
            enabled = false ;
            return ;
        }

        if ( mSceneLoadOperation.progress > 0.85f )
        {
            StartCoroutine( FinishLoading() ) ;
        }
	}

    IEnumerator FinishLoading()
    {
        // Set before the first yield, so later Update calls return early and FinishLoading starts
        // only once.
        mFinishingLoad = true;
        CameraManager.Fade(eCameraType.Primary, eCameraFadeMode.Out, FadeDuration);
        yield return new WaitForSeconds(FadeDuration + 0.1f );

        mSceneLoadOperation.allowSceneActivation = true ;
        GameHook.Instance.OnFinishedLoadingScene();
        enabled = false;
    }
}
