/*
 * Lets the player aim a bombard with the primary camera. Once reload time has passed, each execute
 * tick sphere-casts along the view for the closest valid small or ambient unit and puts a lock-on
 * reticle on it. On Action1 or Action3 it records that unit as a shot and creates the land or air
 * explode ability on it. The power finishes after MaxShots recorded targets. Cleanup removes the
 * reticle and clears the HUD reference set at start.
 */
using UnityEngine;
using System;
using Xft;
using DarkTonic.MasterAudio;
using InControl;
using Holoville.HOTween;

/// <summary>
/// read class definition for details
/// </summary>
public class CAbilityVRPowerBombard : CAbilityVRPower {
	private GameObject mReticlePrefab;
	private Ray mCachedRay = new Ray();
	private GameObject mReticleObject;
	/// <summary>
	/// Simulation time before which no searching, locking or firing happens. It starts at zero and
	/// is pushed forward by ReloadDuration after each shot.
	/// </summary>
	private float mNextTargetTime;
	private ISimTargetable mCurrentTarget;
	/// <summary>
	/// A mask holding only the Selectable layer's bit, which limits the sphere cast to that layer.
	/// </summary>
	private LayerMask mSelectableLayerMask;

	public CAbilityVRPowerBombard(CAbilityVRPowerProto proto, CAbilityElement ownerElement) : base(proto, ownerElement) {
		mReticlePrefab = CResourceCache.Load("Prefabs/FX/FX bombard reticle") as GameObject;
		mSelectableLayerMask = 1 << LayerMask.NameToLayer("Selectable");
	}

	public CAbilityVRPowerBombardProto GetProto() { return mProto as CAbilityVRPowerBombardProto; }

	protected override void OnCleanup() {
		if (mReticleObject != null) {
			UnityEngine.Object.Destroy(mReticleObject);
		}

		mCurrentTarget = null;

		UIVRPowerBombardHUD.SetRunningVRPower(null);

		base.OnCleanup();
	}

	protected override void OnStartExecute() {
		mTargets.Clear();

		UIVRPowerBombardHUD.SetRunningVRPower(this);

		base.OnStartExecute();
	}

	protected override void OnExecute() {
		// Shots are counted by mTargets, which FireAtTarget grows by one per accepted shot.
		if (mTargets.Count >= GetProto().MaxShots) {
			Finish();
			return;
		}

		// During reload the reticle is gone, because FireAtTarget destroyed it, and no new lock is
		// made.
		if (mNextTargetTime < SimTime.time) {
			ISimTargetable target = SearchForTarget();
			// A search that finds nothing keeps the previous lock, so the player can still fire at
			// a unit that has just left the cast.
			if (target != null) {
				LockOnToTarget(target);
			}

			if (mCurrentTarget != null) {
				if (InputManager.ActiveDevice.Action1.WasPressed || InputManager.ActiveDevice.Action3.WasPressed) {
					FireAtTarget(mCurrentTarget);
				}
			}
		}

		base.OnExecute();
	}

	private ISimTargetable SearchForTarget() {
		Transform cameraTransform = CameraManager.Instance.GetCameraTransform(eCameraType.Primary);
		mCachedRay.origin = cameraTransform.position;
		mCachedRay.direction = cameraTransform.forward;

		float maxDist = 50.0f;
		// Casts a sphere of radius 0.85 up to 50 units from the camera position along its forward,
		// hitting only Selectable-layer colliders.
		RaycastHit[] hits = Physics.SphereCastAll(mCachedRay, 0.85f, maxDist, mSelectableLayerMask);
		ISimTargetable bestTarget = null;
		float bestAngle = float.PositiveInfinity;
		for (int iHit = 0; iHit < hits.Length; iHit++) {
			Selectable selectable = hits[iHit].collider.transform.GetComponent<Selectable>();
			if (selectable == null) {
				continue;
			}

			if (!selectable.CanBeSelected()) {
				continue;
			}

			if (!(selectable is SelectableUnit)) {
				continue;
			}

			SelectableUnit selectableUnit = selectable as SelectableUnit;
			eEntityType entityType = selectableUnit.OwnerEntity.GetProto().EntityType;
			if (entityType != eEntityType.Small && entityType != eEntityType.Ambient) {
				continue;
			}

			if (selectableUnit.OwnerEntity.IsFlagSet(eEntityFlag.UntargetableByVRPowers)) {
				continue;
			}

			if (selectableUnit.OwnerEntity.AttachedTo != null && selectableUnit.OwnerEntity.AttachedTo.IsFlagSet(eEntityFlag.ShieldedAttached)) {
				continue;
			}

			// Angle in degrees between the view direction and the unit. The smallest wins, and on
			// an equal angle the later hit replaces the earlier. For example, hits at 12 and 4
			// degrees pick the 4-degree unit.
			float angle = Vector3.Angle(cameraTransform.forward, (selectable.transform.position - cameraTransform.position));
			if (angle > bestAngle) {
				continue;
			}

			// Returns the owning entity, not the Selectable component.
			bestTarget = selectableUnit.OwnerEntity;
			bestAngle = angle;
		}
		return bestTarget;
	}

	private void LockOnToTarget(ISimTargetable target) {
		if (target == null) {
			return;
		}

		// Locking onto the current target again does nothing while its reticle exists, so the
		// lock-on sound doesn't replay every tick.
		if (target == mCurrentTarget && mReticleObject != null) {
			return;
		}

		DestroyReticle();

		mReticleObject = TrashMan.spawn(mReticlePrefab, target.GetImpactPoint(), Quaternion.identity);
		mReticleObject.transform.parent = target.GetGameObject().transform;
		// The reticle is parented to the target at its impact point and scaled by the target's own
		// multiplier, so it follows the unit.
		mReticleObject.transform.localScale = Vector3.one * target.GetReticleScaleMultiplier();

		MasterAudio.PlaySound3DAtTransformAndForget("bombard lock-on", mReticleObject.transform);

		mCurrentTarget = target;
	}

	private void DestroyReticle() {
		if (mReticleObject != null) {
			float tweenDuration = 0.1f;
			HOTween.Kill(mReticleObject.transform);
			// Kills any running tween on the reticle, shrinks it to half scale over 0.1 s, then
			// destroys it when the tween ends.
			HOTween.To(mReticleObject.transform, tweenDuration, "localScale", Vector3.one * 0.5f);
			UnityEngine.Object.Destroy(mReticleObject, tweenDuration);
		}
	}

	private void FireAtTarget(ISimTargetable target) {
		if (target == null || !target.CanBeTargeted()) {
			return;
		}

		// The shot is counted before the explode ability is created, so the MaxShots check sees it
		// on the next tick.
		mTargets.Add(target);

		// explosion ability needs to be on CEntity so CGame.SpawnEntity can pick it up and apply it
		// so we need to make a new CAbility from some CAbilityProto from CGameDB!
		// get the right ability
		CEntity targetEntity = target as CEntity;
		CAbilityProto explodeAbility = null;
		// Land movers get ExplodeAbilityName; every other move type gets ExplodeAirAbilityName.
		if (targetEntity.GetMoveType() == eEntityMoveType.Land) {
			explodeAbility = CGame.GameDB.GetProto<CAbilityProto>(GetProto().ExplodeAbilityName);
		}
		else {
			explodeAbility = CGame.GameDB.GetProto<CAbilityProto>(GetProto().ExplodeAirAbilityName);
		}
		// make it
		explodeAbility.Create((target as CEntity).AbilityElement);

		mNextTargetTime = SimTime.time + GetProto().ReloadDuration;
		// The reload sound plays only while shots remain. With MaxShots 3, the third shot makes
		// the count 3, so no sound plays and the next tick finishes.
		if (mTargets.Count < GetProto().MaxShots) {
			MasterAudio.PlaySoundAndForget(GetProto().ReloadSound);
		}

		DestroyReticle();
	}
}


/// <summary>
/// Process a Bombard VRPower on a target.
/// </summary>
[System.Serializable]
public class CAbilityVRPowerBombardProto : CAbilityVRPowerProto {
	#region properties

	public string ExplodeAbilityName { get; set; }
	public string ExplodeAirAbilityName { get; set; }
	public float ReloadDuration { get; set; }
	public string ReloadSound { get; set; }
	#endregion

	public CAbilityVRPowerBombardProto() {
	}
	
	public override CAbility Create(CAbilityElement ownerElement) {
		return new CAbilityVRPowerBombard(this, ownerElement);
	}

	public override void Preload() {
		// Preloading also preloads the named explode ability when the GameDB has it.
		CAbilityProto explodeAbility = CGame.GameDB.GetProto<CAbilityProto>(ExplodeAbilityName);
		if (explodeAbility != null) {
			explodeAbility.Preload();
		}

		base.Preload();
	}
}
