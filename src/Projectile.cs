/*
 * Passes trigger hits on to this object's CProjectile entity. The EntityLink is looked up on the
 * hit collider and then on its parent. A hit with no link counts as ground, and a hit with a link
 * counts as an entity. Once the entity's handler returns true, later triggers are ignored until
 * the object is re-enabled.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
  //
  EntityLink           mObjectLink;
  bool                 mAlreadyCollided;
  //
  void Start()
  {
    mObjectLink         = GetComponent<EntityLink>();
  }
	//

  void OnTriggerEnter(Collider hit)
  {
    // Set by the entity's collision result; true stops any further hits from being reported.
    if (mAlreadyCollided)
      return;
    
    if(mObjectLink == null) {
      return;
    }
    EntityLink   hitObjectLink   = hit.gameObject.GetComponent<EntityLink>();
     // Only the immediate parent is checked, not higher ancestors.
     if(hitObjectLink == null && hit.transform.parent != null) {
      hitObjectLink = hit.transform.parent.GetComponent<EntityLink>();
    }

    // A collider with no EntityLink on itself or its parent is reported as ground.
    if(hitObjectLink == null ) {

      mAlreadyCollided = (mObjectLink.Entity as CProjectile).OnCollidedWithGround();

    } else {

      mAlreadyCollided = (mObjectLink.Entity as CProjectile).OnCollidedWithEntity(hitObjectLink.Entity);

    }
  }

  void OnEnable()
  {
    mObjectLink         = GetComponent<EntityLink>();
    // Cleared on each enable so a re-enabled projectile can collide again.
    mAlreadyCollided = false;
  }

  void OnDisable()
  {
    mObjectLink   = null;
  }
}
