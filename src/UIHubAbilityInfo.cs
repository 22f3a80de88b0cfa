/*
 * Hub info panel for abilities, adding nothing to the base panel behaviour.
 */
using UnityEngine;

public class UIHubAbilityInfo : UIHubInfo {

}
