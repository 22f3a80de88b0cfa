using UnityEngine;

/// <summary>
/// read class definition for details
/// </summary>
public class CAbilityThrow : CAbility {
	public CAbilityThrow(CAbilityThrowProto proto, CAbilityElement ownerElement) : base(proto, ownerElement) {
	}

	public CAbilityThrowProto GetProto() { return mProto as CAbilityThrowProto; }

	protected override CCombat SetupCombat() {
		// we don't enforce combat hooks for this ability
		// because we're only updating a value on the CEntity itself
		return null;
	}

	protected override void OnStartExecute() {
		base.OnStartExecute();

		GetTargets();
		
		if (mTargets.Count == 0) {
			Finish();
			return;
		}

		for (int iTarget = 0; iTarget < mTargets.Count; iTarget++) {
			// throw away from us
			Vector3 dir = (mTargets[iTarget].GetPosition() - OwnerEntity.GetPosition());
			dir.y = 0;

			Vector3 throwVec = (dir.normalized + Vector3.up * Mathf.Tan(Mathf.Deg2Rad * GetProto().ThrowAngle));
			
			(mTargets[iTarget] as CEntity).Throw(throwVec * GetProto().ThrowStrength, GetProto().ThrowAirborneTargets);
		}

		Finish();
	}

	protected override void OnCleanup() {
		// undo the throw? there's no real way to

		base.OnCleanup();
	}
}


/// <summary>
/// Process a throw on a target.
/// </summary>
[System.Serializable]
public class CAbilityThrowProto : CAbilityProto {
	#region properties

	public float ThrowAngle { get; set; }
	public float ThrowStrength { get; set; }
	public bool ThrowAirborneTargets { get; set; }
	#endregion

	public CAbilityThrowProto() {
	}
	
	public override CAbility Create(CAbilityElement ownerElement) {
		return new CAbilityThrow(this, ownerElement);
	}
}
