/*
 * Hub info panel for controls, adding nothing to the base panel behaviour.
 */
using UnityEngine;

public class UIHubControlInfo : UIHubInfo {

}
