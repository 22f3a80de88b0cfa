/*
 * EntityLink for towers. On enable it pops the visual in from a stretched scale, and on disable it
 * restores scale one. It turns the turret toward CurrentTarget each frame before the base update,
 * and plays a quick squash-and-stretch when upgraded.
 */
using UnityEngine;
using Holoville.HOTween;

public class TowerEntityLink : EntityLink
{
  //
  public Transform    TurretRootTransform;
  //
  public float        RotationSpeed   = 270f;



  //
  //
  public ISimTargetable   CurrentTarget
  {
    get;
    set;
  }

  protected override void OnEnable()
  {
    // HOTween.From animates from a scale of (1,3,1) back to the current scale over 0.25 s, with an
    // overshooting ease.
    if(RootVisual != null)
      HOTween.From(RootVisual, 0.25f, new TweenParms().
        Prop("localScale", new Vector3(1,3,1)).
        Ease(EaseType.EaseOutBack)
      );

    base.OnEnable();
  }
  protected override void OnDisable()
  {
    if(RootVisual != null)
      RootVisual.localScale = Vector3.one;

    base.OnDisable();
  }

  /// <summary>
  /// The turret turns before base.Update, so base logic reading GetTurretForward sees this frame's
  /// heading.
  /// </summary>
  protected override void Update()
  {
    // put these here so they're updated every frame
    FaceCurrentTarget();
    base.Update();
  }

  void FaceCurrentTarget()
  {
    // The turret does nothing without an entity or a turret transform; stuns and untargetable
    // targets also leave it where it is.
    if(Entity == null || TurretRootTransform == null) {
      return;
    }

    // dont face target when stunned
    if(Entity.IsStunned()) {
      return;
    }

    // nothing to face
    if(CurrentTarget == null || CurrentTarget.CanBeTargeted() == false) {
      return;
    }

    Vector3     toTarget   = CurrentTarget.GetPosition() - TurretRootTransform.position;
    // Flattening Y keeps the turret turning only about the vertical axis.
    toTarget.y             = 0f;
    toTarget.Normalize();

    // RotateTowards limits each step to deltaTime * RotationSpeed; at 60 fps and 270 degrees per
    // second that is 4.5 degrees.
    TurretRootTransform.rotation = Quaternion.RotateTowards(TurretRootTransform.rotation, Quaternion.LookRotation(toTarget), SimTime.deltaTime * RotationSpeed);
  }

  public Vector3 GetTurretForward()
  {
    return TurretRootTransform.forward;
  }
  public override void OnUpgraded()
  {
    if(RootVisual != null) {
      // Running tweens are killed and the scale reset, so the upgrade pulse always starts from
      // scale one.
      HOTween.Kill(RootVisual);
      RootVisual.localScale = Vector3.one;

      // sequence for "juicy"
      Sequence     seq   = new Sequence();
      // The visual stretches to (1.1, 1.3, 1.1) in 0.05 s, then settles back to scale one in 0.15
      // s.
      seq.Append(HOTween.To(RootVisual.transform, 0.05f, new TweenParms().
        Prop("localScale", new Vector3(1.1f, 1.3f, 1.1f)).
        Ease(EaseType.EaseOutQuad)));
      seq.Append(HOTween.To(RootVisual.transform, 0.15f, new TweenParms().
        Prop("localScale", Vector3.one).
        Ease(EaseType.EaseInOutQuad)));
      seq.Play();
    }
  }
}
