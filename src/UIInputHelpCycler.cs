using UnityEngine;

[System.Serializable]
public class CInputHelpInfo {
  public GameObject HelpObject;
  public bool RequiresGamepad;
}

public class UIInputHelpCycler : MonoBehaviour {
  public CInputHelpInfo[] HelpInfos;

  public float ShowDuration = 3f;
  public bool ShowOnlyGamepadIfAvailable = true;

  private int mCurrentIndex;
  private float mNextSwitchTime;

  void Awake() {
    if (HelpInfos == null || HelpInfos.Length <= 1) {
      Destroy(this);

      if (HelpInfos == null || HelpInfos.Length == 0) {
        return;
      }
    }

    ShowNextInfo();
  }

  void Update() {
    ShowNextInfo();
  }

  private void ShowNextInfo() {
    bool ignoreTimer = false;

    //If we want to show gamepad help and we have a gamepad connected, override normal course
    //and show gamepad controls immediately.
    if (ShowOnlyGamepadIfAvailable && InControl.InputManager.NumAttachedJoysticks > 0) {
      for (int i = 0; i < HelpInfos.Length; ++i) {
        int index = (i + mCurrentIndex) % HelpInfos.Length;
        if (!HelpInfos[index].RequiresGamepad) {
          continue;
        }

        ignoreTimer = true;

        if (mCurrentIndex != index) {
          mCurrentIndex = index;
          ShowInfoForIndex(mCurrentIndex);
        }

        break;
      }
    }

    //When ignoring the timer, don't change indexes and don't reset the next switch time.
    if (!ignoreTimer) {
      if (Time.realtimeSinceStartup >= mNextSwitchTime) {
        int oldIndex = mCurrentIndex;

        do {
          mCurrentIndex = (++mCurrentIndex) % HelpInfos.Length;
          if (HelpInfos[mCurrentIndex].RequiresGamepad && InControl.InputManager.NumAttachedJoysticks < 1) {
            continue;
          }

          break;
        } while (mCurrentIndex != oldIndex);

        ShowInfoForIndex(mCurrentIndex);
        ComputeNextSwitchTime();
      }
    }
  }

  private void ShowInfoForIndex(int index) {
    for (int i = 0; i < HelpInfos.Length; ++i) {
      HelpInfos[i].HelpObject.SetActive(i == index);
    }
  }

  private void ComputeNextSwitchTime() {
    //Counted from now, so a late start or a spell of gamepad help doesn't leave the timer behind.
    mNextSwitchTime = Time.realtimeSinceStartup + ShowDuration;
  }

}
