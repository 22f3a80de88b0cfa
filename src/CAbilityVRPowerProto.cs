using UnityEngine;
using System;

/// <summary>
/// Base settings for a VR power.
/// </summary>
[System.Serializable]
public class CAbilityVRPowerProto : CAbilityProto {
	#region properties
	public int MaxShots { get; set; }
	public string HUDPrefab { get; set; }
	/// block tower placement
	public bool BlocksTowerPlacement { get; set; }
	#endregion

	public CAbilityVRPowerProto() {
	}

	public override CAbility Create(CAbilityElement ownerElement) {
		return new CAbilityVRPower(this, ownerElement);
	}
}
