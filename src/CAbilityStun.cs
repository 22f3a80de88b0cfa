/*
 * Stuns every target it finds when it starts by subscribing to each entity's stun-status query
 * with a handler that answers true. It also attaches an optional FX prefab to each target for the
 * proto's Duration. Cleanup unsubscribes the same handlers. The proto creates this ability and
 * preloads the FX prefab.
 */
using UnityEngine;

/// <summary>
/// read class definition for details
/// </summary>
public class CAbilityStun : CAbility {
	public CAbilityStun(CAbilityStunProto proto, CAbilityElement ownerElement) : base(proto, ownerElement) {
	}

	public CAbilityStunProto GetProto() { return mProto as CAbilityStunProto; }

	protected override void OnStartExecute() {
		GetTargets();
		// With no targets the ability finishes at once, and base.OnStartExecute is never reached.
		if (mTargets.Count == 0) {
			Finish();
			return;
		}

		for (int iTarget = 0; iTarget < mTargets.Count; iTarget++) {
			DelegateHelper(mTargets[iTarget], true);
		}

		// start fx
		string fxPrefab = GetProto().StunFXPrefab;
		if (!string.IsNullOrEmpty(fxPrefab)) {
			for (int iTarget = 0; iTarget < mTargets.Count; iTarget++) {
				GameObject fx = TrashMan.spawn((CResourceCache.Load(fxPrefab) as GameObject));
				fx.transform.parent = mTargets[iTarget].GetGameObject().transform;
				fx.transform.localPosition = Vector3.zero;
				fx.transform.localRotation = Quaternion.identity;
				// Each FX instance sits at the target's origin and is destroyed after the proto's
				// Duration, on its own timer apart from cleanup.
				Object.Destroy(fx, GetProto().Duration);
			}
		}

		base.OnStartExecute();
	}

	/// <summary>
	/// When add is true this subscribes the handler, otherwise it unsubscribes it. A target that is
	/// not a CEntity only logs a warning and gets no handler.
	/// </summary>
	private void DelegateHelper(ISimTargetable target, bool add) {
		CEntity entity = target as CEntity;
		if (entity == null) {
			CLog.Warn("ISimTargetable is not CEntity");
			return;
		}

		if (add) {
			entity.EntityStunStatusHandler += OnStunStatusRequest;
		}
		else {
			entity.EntityStunStatusHandler -= OnStunStatusRequest;
		}
	}

	protected override void OnCleanup() {
		for (int iTarget = 0; iTarget < mTargets.Count; iTarget++) {
			DelegateHelper(mTargets[iTarget], false);
		}

		base.OnCleanup();
	}

	/// <summary>
	/// While it is subscribed, any stun query on the entity comes back stunned.
	/// </summary>
	private void OnStunStatusRequest(ref bool stunned) {
		stunned = true;
	}
}


/// <summary>
/// Process a stun on a target.
/// </summary>
[System.Serializable]
public class CAbilityStunProto : CAbilityProto {
	#region properties

	public string StunFXPrefab { get; set; }

	#endregion

	public CAbilityStunProto() {
	}
	
	public override CAbility Create(CAbilityElement ownerElement) {
		return new CAbilityStun(this, ownerElement);
	}

	public override void Preload() {
		// Warms the resource cache with the FX prefab before first use.
		CResourceCache.Load(StunFXPrefab);

		base.Preload();
	}
}
