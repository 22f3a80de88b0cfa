/*
 * Flashes a light material and a glow material between their off and on colours while activated
 * and the simulation isn't paused, and sets both back to their off colours when switched off.
 */
using UnityEngine;

public class WaypointWarningLight : WaypointActiveIndicator
{
  //
  public Renderer LightRenderer;
  public Renderer GlowRenderer;

  public Color    OffColor;
  public Color    OnColor;
  public Color    GlowOffColor;
  public Color    GlowOnColor;
  //
  public float   Frequency  = 4f;
  //
  Material   mLightMaterial;
  Material   mGlowMaterial;

  void Start()
  {
    mLightMaterial = LightRenderer.material;
    mGlowMaterial = GlowRenderer.material;
    Reset();
  }
  void Update()
  {
    // t = Clamp01(0.5 + sin) saturates: it is 1 whenever sin ≥ 0.5 and 0 whenever sin ≤ -0.5, so
    // the light holds fully on for a third of each cycle and fully off for another third. While
    // paused, the colours stay where they were.
    if(mActivated && !SimTime.paused) {

      // flash it, if its not paused
      float   t         = Mathf.Clamp01(0.5f + Mathf.Sin(Time.realtimeSinceStartup * Frequency));
      mLightMaterial.SetColor("_Color", Color.Lerp(OffColor, OnColor, t));
      // The glow is written to the "_echoRGBA" vector property rather than a colour property.
      mGlowMaterial.SetVector("_echoRGBA", Color.Lerp(GlowOffColor, GlowOnColor, t).ToVector4());
    }
  }

  void Reset()
  {
    mLightMaterial.SetColor("_Color", OffColor);
    mGlowMaterial.SetVector("_echoRGBA", GlowOffColor.ToVector4());
  }

  public override void SetActivated(bool activated)
  {

    // Checked before base.SetActivated changes mActivated, so the reset only happens when
    // switching from on to off.
    if(mActivated == true && activated == false) {

      // when transitioning from on to off...
      Reset();

    }

    base.SetActivated(activated);
  }
}
