/*
 * Persistent singleton that passes Unity's Awake, Start, Update, FixedUpdate and LateUpdate calls
 * on to CGame.Instance, counts frames for bucketed updates, fades the camera around scene loads
 * and places the Daydream controller transform. The first instance survives scene changes, and any
 * later copy destroys itself. Every sceneLoaded event starts a short fade-in. StartLoadingMap is
 * gated by NextLoadSceneName: LaunchMapSequence sets it and OnFinishedLoadingScene clears it, so a
 * second map load is refused until then. The Y-invert choice is kept in a static field and written
 * back to InControl after each scene load.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using TMPro;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine.VR;
using DarkTonic.MasterAudio;
using InControl;

public class GameHook : MonoBehaviour
{
  /// <summary>
  /// Handlers get the time scale by reference, so each one can change the value that later handlers
  /// and the caller then see.
  /// </summary>
  public delegate void OnTimeScaleDelegate(ref float timeScale);
  /// <summary>
  /// Set by the first GameHook to wake; any later GameHook destroys itself before it can replace
  /// this.
  /// </summary>
  public static GameHook  Instance { get; protected set; }

  public string       ForceMapOverride;
  /// <summary> Top-level transform that determines where audio is gathered. This is usually the tilt transform </summary>
  public Transform    AudioListenerTransform;

  public GameObject   GamepadHelpPrefab;

  public float        MapLoadFadeInDuration    = 0.25f;

  public Material     GoldMedalMat;
  public Material     SilverMedalMat;
  public Material     BronzeMedalMat;

  public GameObject   IngameMedalAwardPrefab;
  public GameObject   HubMedalAwardPrefab;
  public GameObject   HubLevelUnlockPrefab;

  public GameObject   LaserPointer;
  public Transform    DaydreamController;

  [SerializeField]
  GameObject[]   Preloads;
  [SerializeField]
  Texture[]   TexturePreloads;

  /// <summary>
  /// Static so the choice outlives scene changes; Start copies InControl's current setting in, and
  /// OnSceneLoaded and ToggleYInvert write it back out.
  /// </summary>
  static bool mYInvert = true;

  /// <summary>
  /// Velocity estimate carried across frames by UpdateDaydreamController and damped by 0.98 each
  /// step; being static, it is shared by every GameHook.
  /// </summary>
  static Vector3   daydreamControllerWorldVel = Vector3.zero;
  /// <summary>
  /// Offset of the beam's resting point from the camera; UpdateDaydreamController negates X on a
  /// copy for left-handed users, so this value itself never changes.
  /// </summary>
  static Vector3   laserRestingPos = new Vector3(2f, -2f, 4f);

  public bool   HubEnteredThisSession
  {
    get; set; 
  }

  public uint UpdateNumber
  {
    get; protected set;
  }
  public uint FixedUpdateNumber
  {
    get; protected set;
  }

  public string NextLoadSceneName
  {
    get; protected set;
  }
  // EVENTS

  public OnTimeScaleDelegate  TimeScaleHandler = delegate { };
  //
  void Awake()
  {
    // A duplicate is destroyed immediately and returns early, so it never subscribes to
    // sceneLoaded or calls CGame.OnAwake a second time.
    if (Instance != null)
    {
      DestroyImmediate(gameObject);
      return;
    }
    Instance = this;
    // Keeps this object, and so the frame counters and the scene-load subscription, alive across
    // scene loads.
    DontDestroyOnLoad(gameObject);

    // Each scene loaded from now on triggers a fade-in and reapplies the Y-invert setting.
    SceneManager.sceneLoaded += OnSceneLoaded;

    UpdateNumber = 0;
    FixedUpdateNumber = 0;

    Application.targetFrameRate = 60;

    CGame.Instance.OnAwake();
  }

  void Start()
  {
    // The controller object is only shown when VR is enabled.
    DaydreamController.gameObject.SetActive(VRSettings.enabled);
    CGame.Instance.OnStart();

    // A zero-length fade-out makes the screen black at once, so the SceneFadeInSequence started
    // next fades in from black.
    CameraManager.Fade(eCameraType.Primary, eCameraFadeMode.Out, 0);

    StartCoroutine(SceneFadeInSequence());

    // hack for inverting Y axis because InControl reasons
    mYInvert = InControl.InputManager.InvertYAxis;
  }

  void Update()
  {
    // Holding Escape quits the application on any frame.
    if (Input.GetKey(KeyCode.Escape)) // safety
      Application.Quit();

    UpdateNumber++;
    // On passing 1000000 the counter wraps, because 1000001 % 1000000 = 1, so the values stay
    // within 1..1000000.
    if (UpdateNumber > 1000000) // max # of distict bucket frames
      UpdateNumber %= 1000000;
    CGame.Instance.OnUpdate();

    // The arm model's pointer position is added to the primary camera's position, so the
    // controller follows the head.
    if(GvrArmModel.Instance != null) {
      DaydreamController.position = CameraManager.Instance.GetCameraTransform(eCameraType.Primary).position + GvrArmModel.Instance.pointerPosition;
      DaydreamController.rotation = GvrArmModel.Instance.pointerRotation;
    }
  }

  /// <summary>
  /// Eases the controller's rotation and position toward targets each frame. correctionAmount =
  /// Clamp01(deltaRealtime * 40): at 1/60 s it is about 0.67, so two thirds of the gap closes per
  /// frame, and from 0.025 s upward it snaps fully.
  /// </summary>
  void UpdateDaydreamController()
  {
    // With this false, the rotation ignores the headset's rotation, and the resting point is the
    // camera position plus an unrotated offset.
    const bool   followHeadsetPosition    = false;

    Transform   cameraTransform   = CameraManager.Instance.GetCameraTransform(eCameraType.Primary);

    float   correctionAmount    = Mathf.Clamp01(SimTime.deltaRealtime * 40);

    // calculate what we would like the rotation to be
    Quaternion   desiredLocalLookRotation   = CalculateModifiedLaserPointerRotation((followHeadsetPosition ? cameraTransform.rotation : Quaternion.identity) * GvrController.Orientation);
    Quaternion   desiredWorldLookRotation   = desiredLocalLookRotation;

    // correct rotation
    DaydreamController.rotation = Quaternion.Slerp(DaydreamController.rotation, desiredWorldLookRotation, correctionAmount);

    // simluate velocity of the controller using acceleration
    Vector3   gravVec           = Quaternion.Inverse(GvrController.Orientation) * Vector3.up * 9.81f;
    // Gravity rotated into the controller's frame is subtracted, leaving only the user's own
    // acceleration.
    Vector3   userAccelVec      = GvrController.Accel - gravVec;
    Vector3   localVelocityVec  = Quaternion.Inverse(GvrController.Orientation) * userAccelVec;

    // apply some damping to account for friction or air resistance
    daydreamControllerWorldVel = 0.98f * daydreamControllerWorldVel + localVelocityVec * Time.deltaTime;

    // calculate what the final resting position of the beam is
    // nomarlly it would just be (DaydreamController.position + DaydreamController.forward), however we modify that with the velocity
    Vector3   daydreamControllerPos = DaydreamController.position + daydreamControllerWorldVel * 25 * Time.deltaTime;

    // A copy is taken so the left-handed flip doesn't alter the static laserRestingPos.
    Vector3   desiredRestingPos = laserRestingPos;
    if (GvrSettings.Handedness == GvrSettings.UserPrefsHandedness.Left)
    {
      // flip X value
      desiredRestingPos.x *= -1;
    }

    // calculate the desired resting position of the beam, based on contextual settings
    if (followHeadsetPosition)
    {
      // relative to the headset's world position
      desiredRestingPos = cameraTransform.position + (cameraTransform.rotation * desiredRestingPos);
    }
    else
    {
      // fixed position on screen
      desiredRestingPos = cameraTransform.position + desiredRestingPos;
    }
    // The target blends 60% of the velocity-pushed position with 40% of the resting point, then
    // the controller lerps toward it by correctionAmount.
    DaydreamController.position = Vector3.Lerp(DaydreamController.position, daydreamControllerPos * 0.6f + desiredRestingPos * 0.4f, correctionAmount);
  }

  /// <summary>
  /// Exaggerates pitch and yaw around a 17-degree resting pitch. Example: pitch 47 gives 47-17=30,
  /// times 1.5 is 45, plus 17 is 62, plus the 30-degree offset is 92, clamped to 89.
  /// </summary>
  Quaternion CalculateModifiedLaserPointerRotation(Quaternion lookRotation)
  {
    const float   leftSideScale   = 1.25f;
    const float   rightSideScale   = 1.5f;
    const float   yawScale        = 1.15f;

    // Unity reports Euler angles in 0..360; the next steps move each one into -180..180 so the
    // signs can be tested.
    Vector3   euler           = lookRotation.eulerAngles;
    Vector3   restingEuler    = new Vector3(17f, 0.0f, 0.0f);

    // make positive where they were originally negative
    if (euler.x > 180.0f)
      euler.x -= 360.0f;
    if (euler.y > 180.0f)
      euler.y -= 360.0f;
    if (euler.z > 180.0f)
      euler.z -= 360.0f;

    // offset based on resting position
    euler -= restingEuler;

    // Pitch above rest (positive X) is scaled by rightSideScale 1.5, and pitch below rest by
    // leftSideScale 1.25.
    if (euler.x > 0.0f)
      euler.x *= rightSideScale;
    else
      euler.x *= leftSideScale;

    // The extra yaw shrinks as yaw grows. For y=40: yaw = 40*0.15 = 6, scalar = 60/66 ≈ 0.91, so y
    // becomes about 45.5 rather than 46.
    float   yaw = euler.y * (yawScale - 1);
    float   yawScalar = 60.0f / (60.0f + Mathf.Abs(yaw));

    euler.y += yaw * yawScalar;

    // add the back the resting ?rotation?
    euler += restingEuler;

    // set a resting offset
    float   restingOffset = 30.0f;
    // Every result is pitched down a further 30 degrees before clamping.
    euler.x += restingOffset;

    // clamp values
    euler.x = Mathf.Clamp(euler.x, -89.0f, 89.0f);
    // Pitch and roll are held within ±89 degrees; yaw is left unclamped.
    euler.z = Mathf.Clamp(euler.z, -89.0f, 89.0f);

    return Quaternion.Euler(euler);
  }
  /// <summary>
  /// Spreads work across frames: with interval 3, callers using buckets 0, 1 and 2 each run on one
  /// frame in three. Interval 0 logs a warning and runs every frame, and interval 1 always runs. A
  /// bucket equal to or above interval never matches.
  /// </summary>
  public bool ShouldBucketUpdate(uint interval, uint bucket)
  {
    if(interval == 0) {
      CLog.Warn("invalid interval {0}", interval);
      return true;
    }
    if(interval == 1) {
      return true;
    }
    return UpdateNumber % interval == bucket;
  }
  /// <summary>
  /// Same bucketing rule as ShouldBucketUpdate, counted on physics steps instead of rendered
  /// frames.
  /// </summary>
  public bool ShouldFixedBucketUpdate(uint interval, uint bucket)
  {
    if(interval == 0) {
      CLog.Warn("invalid interval {0}", interval);
      return true;
    }
    if(interval == 1) {
      return true;
    }
    return FixedUpdateNumber % interval == bucket;
  }

  void FixedUpdate()
  {
    FixedUpdateNumber++;
    // Wraps the same way as UpdateNumber, keeping values within 1..1000000.
    if (FixedUpdateNumber > 1000000) // max # of distict bucket frames
      FixedUpdateNumber %= 1000000;
    CGame.Instance.OnFixedUpdate();
  }

  public void StartLoadingMap(string mapProtoName, eMapMode mapMode)
  {
    // A non-empty NextLoadSceneName means a load is still in progress, so the request is dropped.
    if(string.IsNullOrEmpty(NextLoadSceneName) == false) {
      CLog.Error("already loading something...");
      return;
    }
    
    // An unknown map name is logged and ignored, and no fade starts.
    CMapProto   mapProto = CGame.GameDB.GetProto<CMapProto>(mapProtoName);
    if(mapProto == null) {
      CLog.Error("no map proto for \"{0}\"", mapProtoName);
      return;
    }

    StartCoroutine(LaunchMapSequence(mapProto, mapMode));
  }

  /// <summary>
  /// Fades the screen and music out over 0.5 s, waits 1 s, tells CGame which map and mode are
  /// starting, then loads the intermediate "loading" scene. NextLoadSceneName holds the target
  /// scene name until OnFinishedLoadingScene clears it.
  /// </summary>
  IEnumerator LaunchMapSequence(CMapProto mapProto, eMapMode mapMode)
  {
    NextLoadSceneName = mapProto.SceneName;

    CameraManager.Fade(eCameraType.Primary, eCameraFadeMode.Out, 0.5f);
    MasterAudio.FadeAllPlaylistsToVolume(0f, 0.5f);

    // The 1-second wait outlasts both 0.5-second fades, so the scene change happens on a black,
    // silent frame.
    yield return new WaitForSeconds(1f);

    CGame.Instance.OnStartingLoadMap(mapProto.Name, mapMode);
    SceneManager.LoadScene("loading");
  }

  /// <summary>
  /// Must be called once a map has loaded, or every later StartLoadingMap call is refused.
  /// </summary>
  public void OnFinishedLoadingScene()
  {
    NextLoadSceneName = String.Empty;
  }

  void LateUpdate()
  {
    CGame.Instance.OnLateUpdate();
  }

  /// <summary>
  /// InControl's InvertYAxis is rewritten from the static mYInvert after every load, as well as
  /// starting the fade-in.
  /// </summary>
  void OnSceneLoaded(Scene scene, LoadSceneMode mode)
  {
    StartCoroutine(SceneFadeInSequence());

    // hack for inverting Y axis because InControl reasons
    InControl.InputManager.InvertYAxis = mYInvert;
  }

  IEnumerator SceneFadeInSequence()
  {
    // Waits 0.1 s before fading in over MapLoadFadeInDuration.
    yield return new WaitForSeconds(0.1f);

    CameraManager.Fade(eCameraType.Primary, eCameraFadeMode.In, MapLoadFadeInDuration);
  }

  /// <summary>
  /// Static, so it can be called without an instance; it flips both the stored flag and InControl's
  /// live setting.
  /// </summary>
  public static void ToggleYInvert()
  {
    mYInvert = !mYInvert;
    InControl.InputManager.InvertYAxis = mYInvert;
  }

  /// <summary>
  /// Walks every Renderer Unity has loaded and skips objects flagged NotEditable or
  /// HideAndDontSave, as well as inactive ones. For each non-null material whose shader name
  /// contains one of the listed words, it logs a warning naming the renderer, material and shader.
  /// </summary>
  void DumpResourceInfo()
  {
    foreach(Renderer r in Resources.FindObjectsOfTypeAll<Renderer>()) {
      if((r.gameObject.hideFlags & HideFlags.NotEditable) != 0 || (r.gameObject.hideFlags & HideFlags.HideAndDontSave) != 0)
        continue;

      bool   isActive   = r.gameObject.activeInHierarchy;
      if(!isActive)
        continue;

      Material[]   materials   = r.sharedMaterials;
      for(int i = 0; i < materials.Length; i++) {
        if(r.gameObject == null)
          continue;

        Material     m   = materials[i];
        if(m == null)
          continue;

        Shader          s     = (m != null) ? m.shader : null;

        bool            found   = false;
        // Matching is a case-insensitive substring test, so a shader named "Legacy
        // Shaders/Diffuse" matches "Diffuse".
        string[]        names   = { "TMPro/Dist", "Diffuse", "Cutout", "Bump", "Normal" };
        if(s != null) {
          for(int k = 0; k < names.Length; k++) {
            if(s.name.ToLowerInvariant().Contains(names[k].ToLowerInvariant())) {
              found = true;
              break;
            }
          }
        }
        
        string      info   = string.Format("  renderer: \"{0}\"    material: \"{1}\"   shader: \"{2}\"{3}", r.gameObject.name, m.name, (s == null) ? "<null>" : s.name, isActive ? string.Empty : "  (INACTIVE)");
        if(found)
          CLog.Warn(info);
        else
          continue;
      }
    }
  }
}
