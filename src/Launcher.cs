/*
 * Starts loading the hub scene in the background as soon as the launcher runs, holding back its
 * activation while the company logo plays. The hub is activated by FinishLaunching, which is
 * reached in one of two ways: LauncherSequence sees the load nearly done and at least 3.25 s
 * passed, or the player presses a button after the first 2 s. FinishLaunching fades out,
 * initialises the game and then lets the scene activate.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using System.Collections;
using InControl;
using UnityEngine.SceneManagement;

public class Launcher : MonoBehaviour
{
    public static string HubSceneName = "hub" ;

    public GameObject CompanyLogoObject;
    public GameObject GameLogoObject;
    public GameObject DemoObject;
    public float FadeDuration = 0.25f ;

    private bool mDoneWithInitialFadeIn;
    private bool mFinishingLaunch;

    private AsyncOperation mHubSceneLoadRequest;
    private Coroutine mLauncherSequenceCoroutine;

    void Awake()
    {
        CompanyLogoObject.SetActive( true ) ;
        GameLogoObject.SetActive( false ) ;
        DemoObject.SetActive( false ) ;
    }

    // Use this for initialization
    void Start ()
    {
        Application.backgroundLoadingPriority = ThreadPriority.Normal ;

        mHubSceneLoadRequest = SceneManager.LoadSceneAsync(HubSceneName);
        // While activation is held back, Unity stops this load's progress at 0.9, which is why the
        // checks below compare against values near 0.9.
        mHubSceneLoadRequest.allowSceneActivation = false ;


        StartCoroutine(AllowSkipSequence());
        mLauncherSequenceCoroutine = StartCoroutine(LauncherSequence());
    }

    void Update()
    {
        // mFinishingLaunch is set on the coroutine's first step, so a second press cannot start
        // FinishLaunching again.
        if(mDoneWithInitialFadeIn && !mFinishingLaunch
            && mHubSceneLoadRequest.progress >= 0.9f )
        {
            if( InputManager.ActiveDevice.AnyButton.WasPressed ||
                GvrController.IsTouching ||
                GvrController.AppButton ||
                GvrController.ClickButton )
            {
                if (mLauncherSequenceCoroutine != null)
                    StopCoroutine(mLauncherSequenceCoroutine);
                StartCoroutine(FinishLaunching());
            }
        }
    }

    IEnumerator AllowSkipSequence()
    {
        yield return new WaitForSeconds(2.0f);

        mDoneWithInitialFadeIn = true;
    }

    IEnumerator LauncherSequence()
    {
        yield return new WaitForSeconds(0.1f);

        MasterAudio.PlaySound3DAtTransformAndForget("company logo", CompanyLogoObject.transform);

        float startTime = Time.realtimeSinceStartup;
        // The loop ends only when both conditions hold: progress has reached 0.89 and 3.25 s have
        // passed since the logo sound was played.
        while (mHubSceneLoadRequest.progress < 0.89f ||
               Time.realtimeSinceStartup < startTime + 3.25f )
        {
            yield return new WaitForEndOfFrame();
        }

        StartCoroutine(FinishLaunching());
    }

    IEnumerator FinishLaunching()
    {
        mFinishingLaunch = true;
        CameraManager.Fade(eCameraType.Primary, eCameraFadeMode.Out, FadeDuration);
        
        yield return new WaitForSeconds(FadeDuration + 0.05f );

        // load up the game controller - this loads player prefs and gets everything init'ed and ready before we go to the hub
        CGame.Instance.Init(Application.dataPath);

        // go there
        mHubSceneLoadRequest.allowSceneActivation = true;
    }
}
