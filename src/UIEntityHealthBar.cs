/*
 * Shows a world-space health bar for one entity, using the armored or the normal variant chosen in
 * Setup from the entity's armor stat. Instances are spread across update buckets, so each bar only
 * refreshes on frames GameHook reports for its bucket. At full health the bar and its sibling
 * FacePrimaryCamera component are hidden. Below full they are shown, and the bar is scaled
 * horizontally by the health fraction.
 */
using UnityEngine;

/// <summary>
/// version of UIHealthDisplay for in-world entities
/// </summary>
public class UIEntityHealthBar : MonoBehaviour
{
	public GameObject VisualRoot;
	public GameObject HealthBarObjectNormal;
	public GameObject HealthBarObjectArmored;

	public GameObject HealthBarBackgroundObjectNormal;
	public GameObject HealthBarBackgroundObjectArmored;

	public Transform ScaleRoot;

	CEntity mCachedEntity;
	FacePrimaryCamera mSiblingFaceCameraComponent;

	static uint mHealthBarFrameInterval = 2;
	static uint mOverallHealthBarBucket;
	uint mHealthBarBucket;

	public void Start()
	{
		ConfigureForPerf ();
	}

	public void Setup(CEntity entity)
	{
		if (entity == null)
		{
			return;
		}

		mCachedEntity = entity;

		bool armored = mCachedEntity.StatElement.GetStatValue<CStatArmor> () > 0;

		HealthBarObjectNormal.SetActive (!armored);
		HealthBarObjectArmored.SetActive (armored);

		HealthBarBackgroundObjectNormal.SetActive (!armored);
		HealthBarBackgroundObjectArmored.SetActive (armored);

		mSiblingFaceCameraComponent = this.gameObject.GetComponent<FacePrimaryCamera> ();

	}

	void ConfigureForPerf()
	{
		// The shared static counter alternates with interval 2: the first bar gets bucket 1, the
		// second 0, the third 1 again.
		mOverallHealthBarBucket++;
		mOverallHealthBarBucket %= mHealthBarFrameInterval;
		mHealthBarBucket = mOverallHealthBarBucket;
	}
		
	/// <summary>
	/// LateUpdate reads mCachedEntity and the sibling component, so Setup has to have run with a
	/// non-null entity first.
	/// </summary>
	public void LateUpdate()
	{
		if (!GameHook.Instance.ShouldBucketUpdate (mHealthBarFrameInterval, mHealthBarBucket))
		{
			return;
		}
			
		float healthFraction = mCachedEntity.GetHealthFraction ();

		if (healthFraction < 1)
		{
			//show visuals
			VisualRoot.SetActive (true);
			mSiblingFaceCameraComponent.enabled = true;

			Vector3 newScale = ScaleRoot.localScale;
			newScale.x = healthFraction;
			ScaleRoot.localScale = newScale;
		}
		else
		{
			VisualRoot.SetActive (false);
			mSiblingFaceCameraComponent.enabled = false;
		}
	}
}
