/*
 * Specialises selection for a unit. It finds an EntityLink among the parent's children on each
 * enable and adds a health bar and a hack reticle as oriented children. The hack reticle shows
 * only while the unit is selected and the player can hack it, and a unit attached to a shielding
 * entity cannot be selected.
 */
using UnityEngine;


public class SelectableUnit : Selectable
{
    public GameObject HealthBarPrefab;
    public GameObject HackReticlePrefab;

    private GameObject mHealthBarObject;
    private GameObject mHackReticleObject;

    private EntityLink mEntityLink;

    public CEntity OwnerEntity
    {
        get
        {
            return mEntityLink != null ? mEntityLink.Entity : null;
        }
    }

    public override void Awake()
    {
        // Created before base.Awake, so these children exist before the base reticles and gamepad
        // help are added.
        mHealthBarObject = SetupOrientedObject(HealthBarPrefab);

        if (HackReticlePrefab != null)
        {
            mHackReticleObject = SetupOrientedObject(HackReticlePrefab);
        }

        base.Awake();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if (transform.parent != null)
        {
            // Looked up again on every enable, after the base class has registered this instance.
            mEntityLink = transform.parent.GetComponentInChildren<EntityLink>();
        }

        if (mEntityLink == null)
        {
            CLog.Error("no entity link found on parent object of SelectableUnit component");
            return;
        }
    }

    private void OnEntityLinked(CEntity entity)
    {
        SetupHealthBar(entity);
        SetupHackReticle();
    }

	protected override void OnDisable()
	{
		if (mHackReticleObject != null)
		{
			mHackReticleObject.SetActive(false);
		}

		base.OnDisable();
	}

    private void SetupHealthBar(CEntity entity)
    {
        if (entity == null)
        {
            return;
        }

        if (mHealthBarObject != null)
        {
            UIEntityHealthBar healthBar = mHealthBarObject.GetComponent<UIEntityHealthBar>();

            if (healthBar != null)
            {
                healthBar.Setup(entity);
            }

            // The health bar takes SelectedScale directly as its local scale.
            mHealthBarObject.transform.localScale = Vector3.one * SelectedScale;
        }
    }

    private void SetupHackReticle()
    {
        if (mHackReticleObject == null)
        {
            return;
        }

        // Larger units raise the hack reticle by the extra scale: SelectedScale 1.5 lifts it by
        // 0.5 in local y.
        if (SelectedScale > 1.0f)
        {
            Vector3 localPos = mHackReticleObject.transform.localPosition;

            localPos.y += (SelectedScale - 1.0f);

            mHackReticleObject.transform.localPosition = localPos;
        }
    }

    public override void LateUpdate()
    {
        // Without a linked entity nothing is updated, including the base reticle orientation.
        if (mEntityLink.Entity == null)
        {
            return;
        }

        UpdateHackReticle();

        base.LateUpdate();
    }

    protected Vector3 GetOrientTargetPosition()
    {
        return CameraManager.Instance.GetCameraTransform(eCameraType.Primary).position;
    }

    /// <summary>
    /// Activates the reticle only when needed and hides it whenever the unit is unselected or
    /// cannot be hacked.
    /// </summary>
    private void UpdateHackReticle()
    {
        if (mHackReticleObject != null)
        {
            if (mSelected && CGame.Instance.Player.CanHackUnit(mEntityLink.Entity as CUnit))
            {
                if (!mHackReticleObject.activeSelf)
                {
                    mHackReticleObject.SetActive(true);
                }
            }
            else
            {
                mHackReticleObject.SetActive(false);
            }
        }
    }

    public override bool CanBeSelected()
    {
        // A unit attached to an entity flagged ShieldedAttached cannot be selected; otherwise the
        // base rules apply.
        if (mEntityLink.Entity.IsAttached && mEntityLink.Entity.AttachedTo != null && mEntityLink.Entity.AttachedTo.IsFlagSet(eEntityFlag.ShieldedAttached))
        {
            return false;
        }

        return base.CanBeSelected();
    }
}
