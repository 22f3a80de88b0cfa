/*
 * Hub info panel for the about page, adding nothing to the base behaviour.
 */
using UnityEngine;

public class UIHubAboutInfo : UIHubInfo {

}
