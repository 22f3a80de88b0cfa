/*
 * Base VR power. Starting it clears the target list and, if the proto asks, blocks the player's
 * tower placement until cleanup. Each execute tick finishes the power once the target count
 * reaches MaxShots, so mTargets doubles as the shot counter behind GetRemainingShots.
 */
using UnityEngine;
using Xft;
using DarkTonic.MasterAudio;
using InControl;
using Holoville.HOTween;

/// <summary>
/// read class definition for details
/// </summary>
public class CAbilityVRPower : CAbility {
	public CAbilityVRPower(CAbilityVRPowerProto proto, CAbilityElement ownerElement) : base(proto, ownerElement) {
	}

	public CAbilityVRPowerProto GetProto() { return mProto as CAbilityVRPowerProto; }

	protected override void OnCleanup() {
		if (GetProto().BlocksTowerPlacement == true) {
			CGame.Instance.Player.BlockPlacement = false;
		}

		base.OnCleanup();
	}

	protected override void OnStartExecute() {
		mTargets.Clear();

		if (GetProto().BlocksTowerPlacement == true) {
			CGame.Instance.Player.BlockPlacement = true;
		}

		base.OnStartExecute();
	}

	protected override void OnExecute() {
		if (mTargets.Count >= GetProto().MaxShots) {
			Finish();
			return;
		}

		base.OnExecute();
	}

	public virtual int GetRemainingShots() {
		return GetProto().MaxShots - mTargets.Count;
	}
}
