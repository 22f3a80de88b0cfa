/*
 * Blocks player placement while the intro is enabled and releases it on disable; MarkCompleted
 * records completion for IsCompleted and shows the logo object.
 */
using UnityEngine;

public class UIMapIntro : MonoBehaviour {
  public GameObject ERDFLogoObject;
  private bool mCompleted;

  void OnEnable() {
    if (CGame.Instance.Player != null) {
      CGame.Instance.Player.BlockPlacement = true;
    }
  }

  void OnDisable() {
    if (CGame.Instance.Player != null) {
      CGame.Instance.Player.BlockPlacement = false;
    }
  }

  public bool IsCompleted() {
    return mCompleted;
  }

  public void MarkCompleted() {
    mCompleted = true;

    if (ERDFLogoObject != null) {
      ERDFLogoObject.SetActive(true);
    }
  }
}
