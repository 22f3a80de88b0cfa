/*
 * Base for waypoint indicators: keeps an on/off flag and ignores calls that don't change it;
 * subclasses react to the change before calling this.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class WaypointActiveIndicator : MonoBehaviour
{
  protected bool mActivated;

  public virtual void SetActivated(bool activated)
  {
    if(activated == mActivated)
      return;

    mActivated = activated;
  }
}
