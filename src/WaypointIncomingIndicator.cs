/*
 * Shows VisualRoot only while activated and fades the incoming label's face colour in a repeating
 * sawtooth.
 */
using UnityEngine;
using TMPro;

public class WaypointIncomingIndicator : WaypointActiveIndicator
{
  //
  public GameObject VisualRoot;
  public TextMeshPro IncomingLabel;
  public Color   OffColor;
  public Color   OnColor;
  //
  public float   Frequency  = 4f;
  //
  void Start()
  {
    Reset();
  }
  void Update()
  {
    if(mActivated) {

      // t drops from 1 to 0 four times a second, so each cycle jumps to OnColor and fades to
      // OffColor.
      float   t         = 1f - Mathf.Repeat(Time.realtimeSinceStartup * Frequency, 1);
      IncomingLabel.faceColor = Color.Lerp(OffColor, OnColor, t);

    }
  }

  void Reset()
  {
    VisualRoot.SetActive(false);
  }

  public override void SetActivated(bool activated)
  {
    // Compared before base.SetActivated updates mActivated, so the root is only toggled on a real
    // change.
    if(mActivated != activated) {

      VisualRoot.SetActive(activated);

    }

    base.SetActivated(activated);
  }
}
