/*
 * Scene singleton holding five boolean flags indexed by eGameSetting; the array is serialized so
 * values set in the inspector are kept. Set and IsSet both resize the array to five before
 * indexing it.
 */
using UnityEngine;

[System.Serializable]
public class GameSettings : MonoBehaviour
{
  static GameSettings   mInstance;

  [SerializeField]
  bool[]    mSettings;
	//

	public static GameSettings    Instance
  {
    get
    {
      // Awake normally sets this; the scene search covers calls made before that Awake has run.
      if(mInstance == null)
        mInstance = FindObjectOfType<GameSettings>();
      return mInstance;
    }
  }

  void Awake()
  {
    mInstance = this;
  }

  public void Set(eGameSetting setting, bool value)
  {
    RefreshArray();
    mSettings[(int)setting] = value;
  }
  public bool IsSet(eGameSetting setting)
  {
    RefreshArray();
    return mSettings[(int)setting];
  }

  void RefreshArray()
  {
    // A missing array or one of the wrong length is replaced by five flags, keeping the existing
    // prefix: three stored values are copied and the rest are false, while seven keep only the
    // first five. A setting cast to 5 or more throws IndexOutOfRangeException.
    if(mSettings == null || mSettings.Length != 5) {
      bool[]   newSettings   = new bool[5];
      for(int i = 0; i < newSettings.Length && mSettings != null && i < mSettings.Length; i++) {
        newSettings[i] = mSettings[i];
      }
      mSettings = newSettings;
    }
  }
}
