/*
 * Drops projectiles around the player's view. It waits InitialLaunchDelay plus a random interval
 * before the first shot. After that, each tick whose time has come spawns a random entry of
 * LaunchedProjectiles at a random point in the proto's launch rectangle. That point is turned to
 * the camera's horizontal heading and shifted by the camera's XZ position. The projectile is sent
 * straight down with random spin, and its ground point gets a reticle. It finishes after MaxShots,
 * counted by mShotsFired instead of mTargets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Xft;
using DarkTonic.MasterAudio;
using InControl;
using Holoville.HOTween;

/// <summary>
/// read class definition for details
/// </summary>
public class CAbilityVRPowerMassTransit : CAbilityVRPower {
	private GameObject mReticlePrefab;
	/// <summary>
	/// Spawned projectile count. It is reset at start and drives both finishing and
	/// GetRemainingShots.
	/// </summary>
	private int mShotsFired;
	private float mNextShotTime;

	public CAbilityVRPowerMassTransit(CAbilityVRPowerProto proto, CAbilityElement ownerElement) : base(proto, ownerElement) {
		// Loads the drop reticle prefab once, using this class's GetProto, so the proto must be
		// the MassTransit type.
		mReticlePrefab = CResourceCache.Load(GetProto().DropLocationReticlePrefab) as GameObject;
	}

	public CAbilityVRPowerMassTransitProto GetProto() { return mProto as CAbilityVRPowerMassTransitProto; }

	public override int GetRemainingShots() { return GetProto().MaxShots - mShotsFired; }

	protected override void OnCleanup() {
		UIVRPowerMassTransitHUD.SetRunningVRPower(null);

		base.OnCleanup();
	}

	protected override void OnStartExecute() {
		mShotsFired = 0;

		// The first shot waits InitialLaunchDelay plus one random launch interval.
		CalculateNextShotTime(GetProto().InitialLaunchDelay);

		UIVRPowerMassTransitHUD.SetRunningVRPower(this);

		base.OnStartExecute();
	}

	protected override void OnExecute() {
		if (mShotsFired >= GetProto().MaxShots) {
			Finish();
			return;
		}
		// At most one shot per tick, even if several intervals have passed since the last one.
		if (SimTime.time >= mNextShotTime) {
			FireShot();
		}

		base.OnExecute();
	}

	private void FireShot() {
		Transform cameraTransform = CameraManager.Instance.GetCameraTransform(eCameraType.Primary);

		Vector3 spawnPoint = GetProto().LaunchAreaCenter;
		// randomize position in area based on proto params
		spawnPoint.x += UnityEngine.Random.Range(-1f, 1f) * GetProto().LaunchAreaWidth * 0.5f;
		// The offsets fall within half the width and half the depth either side of
		// LaunchAreaCenter. For example, a width of 10 gives an x offset between -5 and 5.
		spawnPoint.z += UnityEngine.Random.Range(-1f, 1f) * GetProto().LaunchAreaDepth * 0.5f;
		// add in the XZ of the parent camera rig
		Vector3 cameraForward = cameraTransform.forward;
		cameraForward.y = 0;
		cameraForward.Normalize();
		// Turns the offset point from world forward to the camera's flattened forward, so the
		// rectangle's depth runs where the camera looks.
		spawnPoint = Quaternion.FromToRotation(Vector3.forward, cameraForward) * spawnPoint;
		spawnPoint.x += cameraTransform.position.x;
		spawnPoint.z += cameraTransform.position.z;

		// The point LaunchAreaCenter.y below the spawn, shown as a red cross for 0.5 s in the
		// editor's debug drawing only.
		Vector3 aimPointLow = spawnPoint - Vector3.up * GetProto().LaunchAreaCenter.y;
		Debug.DrawLine(aimPointLow - Vector3.right, aimPointLow + Vector3.right, Color.red, 0.5f);
		Debug.DrawLine(aimPointLow - Vector3.forward, aimPointLow + Vector3.forward, Color.red, 0.5f);

		// randomize something from the list
		string projName = GetProto().LaunchedProjectiles[UnityEngine.Random.Range(0, GetProto().LaunchedProjectiles.Count)];

		// Projectiles always travel straight down, while spawnRot gives each one a random facing.
		Vector3 fireDir = (-Vector3.up).normalized;
		Quaternion spawnRot = Quaternion.LookRotation(UnityEngine.Random.onUnitSphere);

		// spawn it
		CProjectile proj = CGame.Instance.SpawnEntity(projName, spawnPoint, spawnRot) as CProjectile;

		// HACK: forcibly match friendly fire teams (for VR)
		proj.SetTeamID(OwnerEntity.GetRootParent().TeamID);
		proj.SetSource(OwnerEntity.GetRootParent());

		// HACK: forcibly set combat, since the inventory tower is most likely dead
		proj.SetBaseCombat(mCombat);

		// Speed comes from the spawned projectile's speed stat.
		Vector3 velocityVector = fireDir * (float)proj.StatElement.GetStat<CStatSpeed>();
		// set/inherit velocities
		proj.SetVelocity(velocityVector);
		// random angular velocity component
		float angularVelocity = UnityEngine.Random.Range(GetProto().LaunchAngularVelocityMin, GetProto().LaunchAngularVelocityMax);
		// Spin of a random magnitude between the min and max, about a random axis.
		proj.SetAngularVelocity(angularVelocity * UnityEngine.Random.onUnitSphere);

		// and reticula it
		TrashMan.spawn(mReticlePrefab, new Vector3(spawnPoint.x, 0, spawnPoint.z));

		mShotsFired++;

		CalculateNextShotTime();
	}

	private void CalculateNextShotTime(float delay = 0) {
		// For example, with delay 2, time 10 and an interval range of 1 to 3, the next shot falls
		// between 13 and 15.
		mNextShotTime = delay + SimTime.time + UnityEngine.Random.Range(GetProto().LaunchIntervalMin, GetProto().LaunchIntervalMax);
	}
}


/// <summary>
/// Process a MassTransit VRPower on a target.
/// </summary>
[System.Serializable]
public class CAbilityVRPowerMassTransitProto : CAbilityVRPowerProto {
	#region properties

	public string DropLocationReticlePrefab { get; set; }
	public float InitialLaunchDelay { get; set; }

	public Vector3 LaunchAreaCenter { get; set; }
	public float LaunchAreaWidth { get; set; }
	public float LaunchAreaDepth { get; set; }

	public float LaunchSpeed { get; set; }
	public float LaunchAngularVelocityMin { get; set; }
	public float LaunchAngularVelocityMax { get; set; }
	public float LaunchIntervalMin { get; set; }
	public float LaunchIntervalMax { get; set; }

	/// <summary>
	/// Each list entry is written as a Projectile element in XML.
	/// </summary>
	[System.Xml.Serialization.XmlArrayItemAttribute("Projectile")]
	public List<string> LaunchedProjectiles { get; set; }
	#endregion

	public CAbilityVRPowerMassTransitProto() {
	}
	
	public override CAbility Create(CAbilityElement ownerElement) {
		return new CAbilityVRPowerMassTransit(this, ownerElement);
	}

	public override void Preload() {
		CResourceCache.Load(DropLocationReticlePrefab);

		base.Preload();
	}
}
