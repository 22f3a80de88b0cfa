/*
 * Binds a pooled scene object to its simulation entity and drives that entity's visuals. SetLink
 * stores the entity and subscribes to its damage events, which start a material-swap flash, a
 * shield punch or a physics jolt. Update counts the flash down and keeps the shield object in step
 * with the shield stat. LateUpdate stretches the rope to an attached child and, on a staggered
 * frame bucket, snaps the visual to the ground and switches ground animation. Awake caches
 * components and builds flash materials through a static map that every instance shares.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core.Easing;
using DarkTonic.MasterAudio;

public class EntityLink : MonoBehaviour {
	public Transform     RootVisual;
	public CLaunchPointInfo[] LaunchPoints;
	public Transform[]   AttachTransforms;

	public GameObject    AttachRopeObject;

	public bool          HangingAttach;

	/// <summary>
	/// Components that should only be enabled when the entity is moving/active (not attached, not stunned)
	/// </summary>
	public Behaviour[]   GroundAnimationComponents;
	public Transform[]   TieToGroundTransforms;

	public GameObject[]  NightLights;

	public GameObject    ShieldObject;
	public GameObject    ShieldDestroyedPrefab;

	public int           ID;

	public float         FlashDuration = 0.1f;

	/// <summary>
	/// Shader property ID of _FlashStrength; it stays -1 until SetupDamageFlash runs in Awake.
	/// </summary>
	int m_flashMaterialPropertyID = -1;
	List<RuntimeMeshCombiner> m_flashRuntimeMeshCombiners = new List<RuntimeMeshCombiner>();
	List<Renderer> m_flashRenderers = new List<Renderer>();
	/// <summary>
	/// Original shared materials per flashable renderer, restored by EndFlashing; its keys are
	/// exactly the entries of m_flashRenderers.
	/// </summary>
	Dictionary<Renderer, Material[]> m_defaultMaterialsMap = new Dictionary<Renderer, Material[]>();
	/// <summary>
	/// Flash material arrays per renderer, index-aligned with the default arrays so StartFlashing
	/// can swap a whole set in one assignment.
	/// </summary>
	Dictionary<Renderer, Material[]> m_flashMaterialsMap = new Dictionary<Renderer, Material[]>();

	int m_shieldMixPropertyID = -1;

	/// <summary>
	/// Static cache from a source material to its flash copy, shared by every EntityLink, so each
	/// material is instantiated at most once; materials without the flash property map to
	/// themselves.
	/// </summary>
	static Dictionary<Material, Material> mAndroidNormalToFlashMaterialMap = new Dictionary<Material, Material>();
	/// <summary>
	/// Round-robin counter that gives each enabled instance a bucket; with interval 5, successive
	/// enables get buckets 1, 2, 3, 4, 0, 1 and so on.
	/// </summary>
	static uint                           mOverallGroundAnimBucket = 0;
	static uint                           mGroundAnimFrameInterval = 5;// no less than 3

	// Reference
	public CEntity      Entity
	{
		get { return mEntity; }
	}

	public Selectable   SelectableComponent
	{
		get { return mSelectable; }
	}

	public Transform    ImpactPoint
	{
		get { return mImpactPoint; }
	}

	protected virtual void Awake()
	{
		// Entity is not linked yet; SetLink finishes the setup later, and the impact point created
		// below is positioned there.
		for (int i = 0; i < LaunchPoints.Length; ++i)
			LaunchPoints[i].Setup();

		if (RootVisual != null)
		{
			GameObject go = new GameObject("impact point");
			mImpactPoint = go.transform;
			mImpactPoint.parent = RootVisual;
		}

		// Entity will be null, as we hook it up later
		SetupDamageFlash();

		// Ground raycasts in TieToGround hit only the Default and Road layers.
		mGroundLayerMask = 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("Road");
		// Remembered so the shield punch tween in OnOwnerEntityDamaged always returns to the
		// authored scale.
		mDefaultShieldScale = ShieldObject != null ? ShieldObject.transform.localScale : Vector3.one;
		mEGOs = GetComponentsInChildren<EchoGameObject>();
		mSelectable = GetComponentInChildren<Selectable>();
		if (mSelectable is SelectableUnit)
		{
			mSelectableUnit = mSelectable as SelectableUnit;
			mSelectableUnit.SelectableActivatedHandler += OnSelectableActivated;
			mSelectableUnit.SelectableHoveredHandler += OnSelectableHovered;
		}
		mCarDamageJostle = GetComponent<CarDamageJostle>(); // Don't search the children.
		mEventSounds = GetComponent<EventSounds>();

		// -1 marks the link as unset; SetLink logs an error if it finds ID already non-negative.
		ID = -1;

		// Added here and removed only in OnDestroy, so the subscription survives pooled disable
		// and enable cycles.
		CGame.Instance.EntityDiedHandler += OnEntityDied;

		mEntityOutliners = GetComponentsInChildren<EntityOutliner>(true);
	}

	/// <summary>
	/// Runs on every spawn, so night lights follow the current map and the instance takes a fresh
	/// ground-update bucket.
	/// </summary>
	protected virtual void OnEnable()
	{
		SetupNightLights();
		ConfigureForPerf();
		mSpawned = true;
	}

	protected virtual void OnDisable()
	{
		// Restores default materials and clears ID so the next SetLink is accepted; mEntity stays
		// referenced but no longer receives damage callbacks.
		EndFlashing();
		mSpawned = false;
		ID = -1;
		
		if (Entity != null)
		{
			Entity.EntityDamagedHandler -= OnOwnerEntityDamaged;
		}

	}

	protected virtual void OnDestroy()
	{
		CGame.Instance.EntityDiedHandler -= OnEntityDied;

		if (mSelectableUnit != null)
		{
			mSelectableUnit.SelectableActivatedHandler -= OnSelectableActivated;
			mSelectableUnit.SelectableHoveredHandler -= OnSelectableHovered;
		}
	}

	void ConfigureForPerf()
	{
		mOverallGroundAnimBucket++;
		mOverallGroundAnimBucket %= mGroundAnimFrameInterval;
		mGroundAnimBucket = mOverallGroundAnimBucket;
	}

	/// <summary>
	/// Collects renderers whose materials expose _FlashStrength, skipping anything under a parent
	/// tagged "Attach Anchors" so attached objects do not flash with this entity.
	/// </summary>
	void SetupDamageFlash()
	{
		m_flashMaterialPropertyID = Shader.PropertyToID("_FlashStrength");
		m_shieldMixPropertyID = Shader.PropertyToID("_echoHitMix0");

		if (ShieldObject != null)
		{
			// The shield's authored hit-mix value, written back whenever the shield is activated
			// or initialised.
			mShieldMixDefaultValue = ShieldObject.GetComponent<Renderer>().sharedMaterial.GetFloat(m_shieldMixPropertyID);
		}

		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; ++i)
		{
			if( renderers[i].gameObject.AnyParentContainsTag("Attach Anchors"))
			{
				continue;
			}

			bool flashable = false;

			// A renderer qualifies if any one of its materials has the flash property; its other
			// materials go into the flash array unchanged.
			for (int j = 0; j < renderers[i].sharedMaterials.Length; ++j)
			{
				Material shared = renderers[i].sharedMaterials[j];

				if (shared.HasProperty(m_flashMaterialPropertyID))
				{
					flashable = true;
					break;
				}
			}

			if (flashable)
			{
				m_flashRenderers.Add(renderers[i]);
				m_defaultMaterialsMap[renderers[i]] = renderers[i].sharedMaterials;

				// This is too bad.  Don't want to do this, but for now, Android needs a hardcoded list of materials to handle baked lighting; 
				// otherwise, things get instantiated and weird lighting effects happen
				Material[] flashMaterials = new Material[renderers[i].sharedMaterials.Length];

				for (int j = 0; j < renderers[i].sharedMaterials.Length; ++j)
				{
					Material shared = renderers[i].sharedMaterials[j];
					Material mat;


					// Keyed on the shared asset, so a second entity using the same material reuses
					// the existing flash copy.
					if (!mAndroidNormalToFlashMaterialMap.TryGetValue(shared, out mat))
					{
						if (shared.HasProperty(m_flashMaterialPropertyID))
						{
							// Create flash material
							flashMaterials[j] = Instantiate(shared);
							flashMaterials[j].SetFloat(m_flashMaterialPropertyID, 1.0f);
							flashMaterials[j].name = shared.name + "_DamageFlash";
						}
						else
						{
							flashMaterials[j] = shared;
						}

						mAndroidNormalToFlashMaterialMap[shared] = flashMaterials[j];
					}
					else
					{
						flashMaterials[j] = mat;
					}
				}

				m_flashMaterialsMap[renderers[i]] = flashMaterials;

				// Combiners on flashing renderers are switched off around each material swap and
				// back on afterwards.
				RuntimeMeshCombiner combiner = renderers[i].gameObject.GetComponent<RuntimeMeshCombiner>();

				if (combiner != null)
				{
					m_flashRuntimeMeshCombiners.Add(combiner);
				}
			}
		}
	}

	void SetupNightLights()
	{
		// With no current map the lights keep whatever active state they had.
		if (CGame.Instance.CurrentMap == null)
		{
			return;
		}

		bool night = CGame.Instance.CurrentMap.IsFlagSet(eMapFlag.NightMap);

		for (int i = 0; i < NightLights.Length; i++)
		{
			NightLights[i].SetActive(night);
		}
	}

	protected virtual void Update()
	{
		// Handle damage
		if (mFlashing)
		{
			// Counted down in real time, so FlashDuration 0.1 ends the flash after 0.1 real
			// seconds; the strength acts only as this timer, since the flash materials are fixed
			// at 1.
			mFlashStrength -= SimTime.deltaRealtime / FlashDuration;

			if (mFlashStrength <= 0.0f)
			{
				EndFlashing();
			}
		}

		// Polled every frame, so a change in the shield stat is picked up even without a damage
		// event.
		UpdateShieldObject();
	}

	void LateUpdate()
	{
		// Both the rope and the ground tie are suppressed when the map is absent or finished.
		bool mapInProgress = (CGame.Instance.CurrentMap != null && !CGame.Instance.CurrentMap.IsFinished);


		// The rope is driven only when there is exactly one attach transform.
		if (mapInProgress && AttachTransforms.Length == 1 && AttachRopeObject != null)
		{
			if (AttachTransforms[0].childCount == 0)
			{
				AttachRopeObject.SetActive(false);
			}
			else
			{
				AttachRopeObject.SetActive(true);
				Vector3 delta = AttachTransforms[0].position - transform.position;
				AttachRopeObject.transform.position = transform.position;
				AttachRopeObject.transform.rotation = Quaternion.LookRotation(delta);
				// Stretches along local Z by the attach distance; a child 4 units away gives scale
				// (1, 1, 4).
				AttachRopeObject.transform.localScale = Vector3.one + Vector3.forward * (delta.magnitude - 1.0f);
			}
		}

		// TieToGround() is expensive operation.  Only do this 1/mGroundAnimFrameInterval at a time
		if (!GameHook.Instance.ShouldBucketUpdate(mGroundAnimFrameInterval, mGroundAnimBucket))
		{
			return;
		}

		if (mapInProgress)
		{
			TieToGround();
		}

		if (Entity != null)
		{
			// Ground animation and event sounds run only while the entity is unattached, the map
			// is live and it is not stunned.
			bool animComponentsEnabled = ((Entity.AttachedTo == null) && mapInProgress && (!Entity.IsStunned()));

			for (int i = 0; i < GroundAnimationComponents.Length; i++)
			{
				GroundAnimationComponents[i].enabled = animComponentsEnabled;
			}

			if (mEventSounds != null && mEventSounds.enabled != animComponentsEnabled)
			{
				mEventSounds.enabled = animComponentsEnabled;
			}
		}
	}

	public void SetHighlighted(bool highlighted)
	{
		// Outlines every EchoGameObject and EntityOutliner child found in Awake.
		mHighlight = highlighted;

		if (mEGOs != null)
		{
			for (int i = 0; i < mEGOs.Length; i++)
			{
				mEGOs[i].Outline(mHighlight);
			}
		}

		for (int i = 0; i < mEntityOutliners.Length; i++ )
		{
			mEntityOutliners[i].SetOutlined(highlighted);
		}
	}

	// Selectable callback
	private bool OnSelectableActivated(Selectable selectable, string command)
	{
		// Returns true only for the "Hack" command, which clears the highlight and asks the player
		// to hack this entity as a unit.
		if (string.Compare(command, "Hack") == 0)
		{
			SetHighlighted(false);
			CGame.Instance.Player.HackUnit(mEntity as CUnit);
			return true;
		}
		
		return false;
	}

	private void OnSelectableHovered(Selectable selectable, bool hovered)
	{
		// Units the player cannot hack get no hover highlight; un-hovering is never blocked here,
		// so the highlight always clears.
		if (hovered && Entity.GetProto().EntityType == eEntityType.Unit && !CGame.Instance.Player.CanHackUnit(Entity as CUnit))
		{
			return;
		}

		if (hovered)
		{
			SetRuntimeMeshCombinersEnabled(false);
		}

		SetHighlighted(hovered);
		
		// While hovered, combiners are off and the flashable renderers are shown; un-hovering
		// hides those renderers and turns the combiners back on.
		if (m_flashRuntimeMeshCombiners.Count > 0)
		{
			for (int i = 0; i < m_flashRenderers.Count; ++i)
			{
				m_flashRenderers[i].enabled = hovered;
			}
		}

		if (!hovered)
		{
			SetRuntimeMeshCombinersEnabled(true);
		}
	}

	public void SetLink(CEntity entity)
	{
		// Expected once per spawn, after OnDisable has reset ID; it caches the stats and creep
		// controller, initialises the shield, then broadcasts OnEntityLinked to children.
		if (ID >= 0)
		{
			CLog.Error("want to set ID to {0}, but was already set to {1}", entity.ID, ID);
		}

		if (HangingAttach)
		{
			for (int i = 0; i < AttachTransforms.Length; i++)
			{
				AttachTransforms[i].localRotation = Quaternion.identity;
				// Hanging attach points are placed 2.5 units below the entity and taken out of its
				// hierarchy; PreDespawn parents them back.
				AttachTransforms[i].position = transform.position - Vector3.up * 2.5f;
				AttachTransforms[i].parent = null;
			}
		}

		mEntity = entity;
		mEntity.EntityDamagedHandler += OnOwnerEntityDamaged;

		mCachedCreepSpeedStat = mEntity.StatElement.GetStat<CStatSpeed>();
		mCachedShieldStat = mEntity.StatElement.GetStat<CStatShields>();
		if (mEntity.Controller is CCreepController)
		{
			mCachedCreepController = mEntity.Controller as CCreepController;
		}

		// init makes the shield match the stat even if mShielded already agrees with it.
		UpdateShieldObject(true);

		ID = entity.ID;

		if (mImpactPoint != null)
		{
			mImpactPoint.localPosition = entity.GetProto().DummyImpact;
		}

		gameObject.BroadcastMessage("OnEntityLinked", entity, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Acts only when "shields above zero" changes: a rise shows the shield, a drop spawns the
	/// break effect and sound and hides it; mShielded keeps the last state.
	/// </summary>
	void UpdateShieldObject(bool init = false)
	{
		if (ShieldObject == null || mCachedShieldStat == null || Entity == null)
		{
			return;
		}

		bool hasShields = (float)mCachedShieldStat > 0.0f;

		if (!init && hasShields == mShielded)
		{
			return;
		}

		if (hasShields || init)
		{
			ShieldObject.SetActive(hasShields);
			// Writes the shared material, so the reset applies to every object using it.
			ShieldObject.GetComponent<Renderer>().sharedMaterial.SetFloat(m_shieldMixPropertyID, mShieldMixDefaultValue);
		}
		else
		{
			// The combiner is turned off and the renderer shown before the shield is hidden.
			RuntimeMeshCombiner combiner = ShieldObject.GetComponent<RuntimeMeshCombiner>();

			if (combiner != null)
			{
				combiner.enabled = false;
				ShieldObject.GetComponent<Renderer>().enabled = true;
			}

			TrashMan.spawn(ShieldDestroyedPrefab, transform.position, transform.rotation);
			MasterAudio.PlaySound3DAtTransformAndForget("shield destroyed", transform);
			ShieldObject.SetActive(false);
		}

		mShielded = hasShields;
	}

	/// <summary>
	/// Fades the hit mix linearly to zero over duration in SimTime, then hides the shield; a start
	/// of 0.8 with duration 2 gives 0.4 after one second.
	/// </summary>
	IEnumerator ShieldDestroyedSequence(float duration)
	{
		float startMix = ShieldObject.GetComponent<Renderer>().sharedMaterial.GetFloat(m_shieldMixPropertyID);
		float startTime = SimTime.time;
		
		float mix = startMix;

		do
		{
			mix = Mathf.Max(0, startMix * (1.0f - ((SimTime.time - startTime) / duration)));
			ShieldObject.GetComponent<Renderer>().material.SetFloat(m_shieldMixPropertyID, mix);
			
			yield return new WaitForEndOfFrame();
		} while (mix > 0.0f);

		ShieldObject.SetActive(false);
	}

	public override string ToString()
	{
		return Entity != null ? Entity.GetProto().ToString() : string.Empty;
	}

	void OnEntityDied(CEntity entity)
	{
		// Global death event; deaths of other entities are ignored.
		if (entity != Entity)
		{
			return;
		}

		if (entity.IsFlagSet(eEntityFlag.DetachChildrenOnDeath))
		{
			for (int i = 0; i < AttachTransforms.Length; i++)
			{
				AttachTransforms[i].DetachChildren();
			}
		}

		if (Entity.IsFlagSet(eEntityFlag.ExplodeOnDeath))
		{
			// DeathSequence reads Entity's proto again after its delay, so Entity must still be
			// set then.
			StartCoroutine(DeathSequence());
		}
	}

	void OnOwnerEntityDamaged(CCombat _combat, float _healthDamage, float _shieldDamage)
	{
		// Health damage flashes and jolts unless the combat suppresses effects; shield-only damage
		// jolts with zero health damage, which ApplyPhysicsJolt turns into a fixed force.
		if (_healthDamage > 0)
		{
			if (!_combat.SuppressDamageEffects)
			{
				// A running flash is not restarted, so repeated hits within FlashDuration do not
				// extend it.
				if (!mFlashing)
				{
					StartFlashing();
				}

				ApplyPhysicsJolt(_healthDamage, _combat.Source.GetPosition());
			}
		}
		else if (_shieldDamage > 0)
		{
			ApplyPhysicsJolt(_healthDamage, _combat.Source.GetPosition());
		}

		if (_shieldDamage > 0 && (float)mCachedShieldStat > 0.0f)
		{
			// Punch scale for shield
			HOTween.Kill(ShieldObject.transform);
			// Killing the tween first makes rapid hits restart the punch from 85% instead of
			// stacking tweens.
			ShieldObject.transform.localScale = mDefaultShieldScale * 0.85f;
			HOTween.To (ShieldObject.transform, 0.15f, "localScale", mDefaultShieldScale);
		}

		if (_shieldDamage > 0)
		{
			MasterAudio.PlaySound3DAtTransformAndForget("shield hit", transform);
		}

		// Picks up a shield broken by this hit.
		UpdateShieldObject();
	}

	void ApplyPhysicsJolt(float healthDamage, Vector3 damagePosition)
	{
		// Points away from the damage source. Attached entities push the parent's Rigidbody: 50
		// damage on 500 max health gives an impulse of 4, and shield-only hits give 6; otherwise
		// health damage goes to CarDamageJostle if present.
		Vector3 dir = (transform.position - damagePosition).normalized;

		if (Entity.AttachedTo != null && transform.parent != null)
		{
			float       f;

			if (healthDamage > 0)
			{
				f = healthDamage * 40.0f / Entity.GetMaxHealth();
			}
			else
			{
				f = 6.0f;
			}

			// To soften this,
			// 1. Don't apply forces on things that aren't attached (flying protos)
			// 2. Adjust forces based on max health of the entity
			transform.parent.GetComponent<Rigidbody>().AddForce(dir * f, ForceMode.Impulse);
		}
		else
		{
			if (healthDamage > 0)
			{
				if (mCarDamageJostle != null)
				{
					mCarDamageJostle.OnDamaged(dir, healthDamage);
				}
			}
		}
	}

	void SetRuntimeMeshCombinersEnabled(bool set)
	{
		for (int i = 0; i < m_flashRuntimeMeshCombiners.Count; ++i)
		{
			m_flashRuntimeMeshCombiners[i].enabled = set;
		}
	}

	void StartFlashing()
	{
		// Forces the renderers on and swaps in the flash materials, with the combiners off during
		// the swap.
		if (m_flashRenderers.Count == 0)
		{
			return;
		}
		
		SetRuntimeMeshCombinersEnabled(false);

		mFlashStrength = 1.0f;
		mFlashing = true;

		for (int i = 0; i < m_flashRenderers.Count; ++i)
		{
			m_flashRenderers[i].sharedMaterials = m_flashMaterialsMap[m_flashRenderers[i]];
			m_flashRenderers[i].enabled = true;
		}

		SetRuntimeMeshCombinersEnabled(true);
	}

	void EndFlashing()
	{
		// Also called from OnDisable, so it runs even when no flash is active.
		mFlashing = false;

		if (m_flashRenderers.Count == 0)
		{
			return;
		}

		SetRuntimeMeshCombinersEnabled(false);

		for (int i = 0; i < m_flashRenderers.Count; ++i)
		{
			m_flashRenderers[i].sharedMaterials = m_defaultMaterialsMap[m_flashRenderers[i]];
		}

		SetRuntimeMeshCombinersEnabled(true);
	}

	// Rudimentary pooling support
	public void PreDespawn()
	{
		// Does nothing while the object is disabled.
		if (!mSpawned)
		{
			return;
		}

		AutoDetachChildren detacher = GetComponent<AutoDetachChildren>();

		if (detacher != null)
		{
			detacher.PreDisable();
		}

		// Parents the hanging attach points that SetLink detached back here, 2.5 units below the
		// entity.
		if (HangingAttach)
		{
			for (int i = 0; i < AttachTransforms.Length; i++)
			{
				if (AttachTransforms[i] != null)
				{
					AttachTransforms[i].parent = transform;
					AttachTransforms[i].localRotation = Quaternion.identity;
					AttachTransforms[i].position = transform.position - Vector3.up * 2.5f;
				}
			}
		}
	}

	IEnumerator DeathSequence()
	{
		// Waits 5 seconds, then spawns the proto's large explosion as a child of this object; an
		// empty name spawns nothing.
		string largeExplosionPrefabName = Entity.GetProto().LargeExplosionPrefabName;
		
		yield return new WaitForSeconds(5f);

		if (!string.IsNullOrEmpty(largeExplosionPrefabName))
		{
			GameObject go = TrashMan.spawn(CResourceCache.Load(Entity.GetProto().LargeExplosionPrefabName) as GameObject, transform.position, transform.rotation);
			go.transform.parent = transform;
		}
	}

	public virtual CLaunchPointInfo GetCurrentLaunchPoint()
	{
		// Returns null when there are no launch points.
		if (LaunchPoints.Length == 0)
		{
			return null;
		}

		return LaunchPoints[mNextLaunchPointIndex];
	}

	public virtual void CycleLaunchPoint()
	{
		if (LaunchPoints.Length == 0)
		{
			return;
		}

		// Wraps around; with 3 points the index goes 0, 1, 2, 0.
		mNextLaunchPointIndex = (++mNextLaunchPointIndex) % LaunchPoints.Length;
	}

	public void OnLaunched(CLaunchPointInfo launchPoint)
	{
		if (launchPoint == null || launchPoint.LaunchVisual == null)
		{
			return;	
		}

		launchPoint.DoRecoil();
	}

	private void TieToGround()
	{
		// Applies only to linked land movers that are unattached and not falling; each ray starts
		// offsetUp above and reaches rayDist, so ground up to 2 units below the point is found.
		if (RootVisual == null || mCachedCreepSpeedStat == null)
		{
			return;
		}

		if (Entity.GetMoveType() != eEntityMoveType.Land)
		{
			return;
		}

		if (Entity.AttachedTo != null)
		{
			return;
		}

		if (mCachedCreepController != null && mCachedCreepController.Falling)
		{
			return;
		}


		RaycastHit hit;
		float rayDist = 3.5f;

		float offsetUp = 1.5f; // make our raycast thats 1.5f above the visual match with the visuals lowest point.  Generally this allows us to compensate for ground that's slightly below the path
		

		// If two transforms are supplied, tie to ground by this sort of crazy shoe horning-- the first transform gets tied to ground, then the other gets tied as close as you can while maintaining distance
		if (TieToGroundTransforms.Length > 0)
		{
			if (TieToGroundTransforms.Length != 2)
			{
				CLog.Warn("only two TieToGroundTransforms currently supported");
				return;
			}

			List<Vector3> hitPts = new List<Vector3>();
			float sumY = 0.0f;
			Vector3 avgSurfaceNormal = Vector3.zero;

			for (int i = 0; i < TieToGroundTransforms.Length; i++)
			{
				if (!Physics.Raycast(TieToGroundTransforms[i].position + RootVisual.up * offsetUp, -RootVisual.up, out hit, rayDist, mGroundLayerMask))
				{
					return; // no ground in reach: leave the visual as it is
				}
				sumY += hit.point.y;
				avgSurfaceNormal += hit.normal;
				hitPts.Add(hit.point);
				Debug.DrawLine(hit.point, hit.point + RootVisual.up * 0.2f, Color.red);
			}

			// Places the visual on the line through both hit points, at the projection of its
			// current position, so its place along that line is kept.
			Vector3 meshProj = Vector3.Project((RootVisual.position - hitPts[0]), (hitPts[1] - hitPts[0]).normalized);
			Vector3 newSurfacePos = hitPts[0] + meshProj;
			// The averaged normal is not renormalised; LookRotation uses only its direction.
			Vector3 newSurfaceNormal = avgSurfaceNormal / TieToGroundTransforms.Length;
			RootVisual.position = newSurfacePos;
			Debug.DrawLine(newSurfacePos, newSurfacePos + RootVisual.up * 0.2f, Color.magenta);

			Vector3 tangent = (hitPts[1] - hitPts[0]).normalized;
			SetRotationToMatchTangent(RootVisual, tangent, newSurfaceNormal);
		}
		else
		{
			Vector3 tiePos = transform.position;
			// Within rayDist of the visual, its height is kept so the ray starts near the current
			// surface; farther away the entity's own height is used.
			if (Vector3.SqrMagnitude(tiePos - RootVisual.position) < rayDist * rayDist)
			{
				// Only move on the XZ plane
				tiePos.y = RootVisual.position.y;
			}

			Vector3 normal = RootVisual.up;

			if (Vector3.Dot(normal, Vector3.up) < 0.707f)
			{
				// Over 45 degrees from up, use the transform's up
				normal = transform.up;
			}

			if (Physics.Raycast(tiePos + normal * offsetUp, -normal, out hit, rayDist, mGroundLayerMask))
			{
				RootVisual.position = hit.point;

				// Perpendicular to both the visual's right axis and the ground normal.
				Vector3 tangent = Vector3.Cross(RootVisual.right, hit.normal);
				SetRotationToMatchTangent(RootVisual, tangent, hit.normal);
			}
		}
	}

	void SetRotationToMatchTangent(Transform tf, Vector3 tangent, Vector3 normal)
	{
		// Turns tf.forward toward the tangent projected on the entity's forward, by at most 1.5 ×
		// speed degrees per call; speed 10 allows 15 degrees each time TieToGround runs.
		float turnSpeed = (float)mCachedCreepSpeedStat;
		Vector3 projForward = Vector3.Project(tangent, transform.forward).normalized;
		Vector3 fwd = Vector3.RotateTowards(tf.forward, projForward, 1.5f * turnSpeed * Mathf.Deg2Rad, 0.0f);
		tf.rotation = Quaternion.LookRotation(fwd, normal);
	}

	public Transform GetAttachTransform(int index)
	{
		return AttachTransforms.SafeGet(index);
	}

	public virtual void OnUpgraded()
	{

	}

	/// <summary>
	/// Cleared in OnDisable; PreDespawn checks it to skip disabled objects.
	/// </summary>
	bool          mSpawned = true;

	CEntity       mEntity;
	float         mFlashStrength;
	bool          mFlashing;
	int           mNextLaunchPointIndex;
	int           mGroundLayerMask;
	float         mShieldMixDefaultValue;
	Selectable    mSelectable;
	Transform     mImpactPoint;
	bool          mHighlight;
	EchoGameObject[] mEGOs;
	EntityOutliner[] mEntityOutliners;
	CStatSpeed    mCachedCreepSpeedStat;
	CStatShields  mCachedShieldStat;
	CCreepController mCachedCreepController;
	/// <summary>
	/// Last observed shield state, which UpdateShieldObject compares against to detect changes.
	/// </summary>
	bool          mShielded;
	Vector3       mDefaultShieldScale;
	SelectableUnit mSelectableUnit;
	CarDamageJostle mCarDamageJostle;
	EventSounds   mEventSounds;
	uint          mGroundAnimBucket = 0;// Range: [0, mGroundAnimFrameInterval)
}
