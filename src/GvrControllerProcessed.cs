/*
 * Extends GvrController to turn button and touchpad state into eDaydreamControllerEvent calls on
 * the static GvrControllerEventHandler. Every Update reports the click state, records where a
 * touch began, and on release reports either a tap or a swipe in the dominant direction.
 */
using UnityEngine;

public class GvrControllerProcessed : GvrController
{
  /// <summary>
  /// The set flag defaults to true; only Click is ever raised with false, to report that the button
  /// is released.
  /// </summary>
  public delegate void OnGvrControllerEvent(eDaydreamControllerEvent controllerEvent, bool set = true);
  public enum eDaydreamControllerEvent
  {
    Click,
    SingleTap,
    SwipeUp,
    SwipeDown,
    SwipeRight,
    SwipeLeft
  }
  //
  //-------------------------------------------------
  public static OnGvrControllerEvent GvrControllerEventHandler = (controllerEvent, set) => { };

  /// <summary>
  /// Recorded on TouchDown and compared with the touch position on TouchUp.
  /// </summary>
  Vector2   mTouchDownPosition;

  // Config
  public float MinSwipeThreshold = 0.1f;    // min swipe in normalised units

  void Update()
  {
    // Click is raised every frame, with true while the button is held and false otherwise, so
    // handlers get the state each frame rather than only on changes.
    if (ClickButtonDown || ClickButton)
      GvrControllerEventHandler.Invoke(eDaydreamControllerEvent.Click);
    else if (ClickButtonUp || !ClickButton)
      GvrControllerEventHandler.Invoke(eDaydreamControllerEvent.Click, false);

    if (TouchDown)
    {
      mTouchDownPosition = TouchPos;
    }
    else if (TouchUp)
    {
      // A movement shorter than MinSwipeThreshold (0.1 normalised units) counts as a tap.
      if ((TouchPos - mTouchDownPosition).magnitude < MinSwipeThreshold)
      {
        GvrControllerEventHandler.Invoke(eDaydreamControllerEvent.SingleTap);
      }
      else
      {
        Vector2 delta = TouchPos - mTouchDownPosition;

        // The larger axis decides the swipe: a delta of (0.3, -0.1) is SwipeRight.
        if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
        {
          if (delta.x > 0)
            GvrControllerEventHandler.Invoke(eDaydreamControllerEvent.SwipeRight);
          else
            GvrControllerEventHandler.Invoke(eDaydreamControllerEvent.SwipeLeft);
        }
        else
        {
          // A negative Y delta reports SwipeUp, so (0.05, -0.4) is SwipeUp and (0.05, 0.4) is
          // SwipeDown.
          if (delta.y < 0.0f)
            GvrControllerEventHandler.Invoke(eDaydreamControllerEvent.SwipeUp);
          else
            GvrControllerEventHandler.Invoke(eDaydreamControllerEvent.SwipeDown);
        }
      }
    }
  }
 }
