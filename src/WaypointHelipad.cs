/*
 * Pulses a light's colour between OffColor and OnColor while activated, and sets it back to
 * OffColor when switched off.
 */
using UnityEngine;

public class WaypointHelipad : WaypointActiveIndicator
{
  //
  public Renderer LightRenderer;
  public Color   OffColor;
  public Color   OnColor;
  //
  public float   Frequency  = 4f;
  //
  Material   mLightMaterial;

  void Start()
  {
    mLightMaterial = LightRenderer.material;
    Reset();
  }
  void Update()
  {
    if(mActivated) {

      // The sine is mapped to 0..1 as 0.5 * (1 + sin), giving a smooth pulse with a period of 2π/4
      // ≈ 1.57 s. Real time is used, so it keeps pulsing while the game is paused.
      float   t         = Mathf.Clamp01(0.5f * (1f + Mathf.Sin(Time.realtimeSinceStartup * Frequency)));
      mLightMaterial.SetColor("_Color", Color.Lerp(OffColor, OnColor, t));

    }
  }

  void Reset()
  {
    mLightMaterial.SetColor("_Color", OffColor);
  }

  public override void SetActivated(bool activated)
  {

    // The on-to-off test runs before base.SetActivated updates mActivated, so it still sees the
    // old state.
    if(mActivated == true && activated == false) {

      // when transitioning from on to off...
      Reset();

    }

    base.SetActivated(activated);
  }
}
