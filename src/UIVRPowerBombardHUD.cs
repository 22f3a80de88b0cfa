/*
 * Heads-up display for the bombard VR power: aiming reticles, a remaining-time readout and a row
 * of shot icons. SetRunningVRPower is the entry point. A non-null power shows the HUD and lays out
 * one socket and one shot icon per shot. Null hides the HUD, and Update removes shot icons as
 * shots are used. Show and Hide run staggered scale and alpha tweens. The power is held in a
 * static field, and the instance is reached through the Instance singleton set in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Holoville.HOTween;

public class UIVRPowerBombardHUD : MonoBehaviour
{
	public Transform[] ReticleTransforms;
	public TextMeshPro TimeRemainingText;
	public GameObject ShotSocketTemplate;
	public GameObject ShotTemplate;
	public GameObject ButtonHelp;

	public float ReticleLastShotHideDelay = 0.5f;
	public float ReticleTransitionDuration = 0.25f;
	public float ReticleTransitionStagger = 0.1f;
	public Vector3 ReticleInitialScale = new Vector3(1.5f, 1.5f, 1.5f);
	public Vector3 ShotSpacing = new Vector3(0.1f, 0.0f, 0.0f);

	private bool mShowing;
	private List<GameObject> mShotSocketObjects = new List<GameObject>();
	private List<GameObject> mShotObjects = new List<GameObject>();

	/// <summary>
	/// Static, so SetRunningVRPower can be called without an instance reference. Only one power can
	/// be running at a time.
	/// </summary>
	private static CAbilityVRPower mCurrentlyRunningVRPower;

	public static UIVRPowerBombardHUD Instance { get; protected set; }
	public bool Showing { get { return mShowing; } }

	void Awake()
	{
		Instance = this;
		// Hiding immediately in Awake starts the reticles inactive, clears any shot icons and
		// hides the timer before the first frame.
		Hide(true);
	}

	void Start()
	{
		ShotSocketTemplate.SetActive(false);
		ShotTemplate.SetActive(false);
	}

	public void ToggleVisibility()
	{
		if (Showing)
		{
			Hide(false, 0);
		}
		else
		{
			Show();
		}
	}

	public void Show()
	{
		ButtonHelp.SetActive(true);

		// Cancels a pending or running hide so it can't deactivate the reticles after they have
		// been shown again. The string form is used because Hide starts the coroutine by name.
		StopCoroutine("HideSequence");

		for (int ndx = 0; ndx < ReticleTransforms.Length; ++ndx)
		{
			// The last reticle animates first. With 3 reticles and a 0.1 s stagger, the delays are
			// 0.2, 0.1 and 0 s.
			float delay = ReticleTransitionStagger * (ReticleTransforms.Length - ndx - 1);

			ReticleTransforms[ndx].gameObject.SetActive(true);
			HOTween.Kill(ReticleTransforms[ndx]);
			ReticleTransforms[ndx].localScale = ReticleInitialScale;
			HOTween.To(ReticleTransforms[ndx], ReticleTransitionDuration,
			           new TweenParms().Prop("localScale", Vector3.one, false).Delay(delay));

			MaterialColorPropertyUpdater propertyUpdater = ReticleTransforms[ndx].GetComponentInChildren<MaterialColorPropertyUpdater>();
			HOTween.Kill(propertyUpdater);
			// Each reticle starts at the enlarged scale and fully transparent, then tweens to unit
			// scale and its initial colour.
			propertyUpdater.PropertyColor = propertyUpdater.InitialColor.WithAlpha(0.0f);
			HOTween.To(propertyUpdater, ReticleTransitionDuration, new TweenParms().Prop("PropertyColor", propertyUpdater.InitialColor).Delay(delay));
		}

		TimeRemainingText.gameObject.SetActive(true);
		mShowing = true;
	}

	public void Hide(bool immediate = false, int shotCount = 0)
	{
		if (immediate)
		{
			for (int ndx = 0; ndx < ReticleTransforms.Length; ++ndx)
			{
				ReticleTransforms[ndx].gameObject.SetActive(false);
			}
		}
		else
		{
			// When the power ended with shots unused, the reticles hide at once. When no shots
			// were left, they stay for ReticleLastShotHideDelay so the final shot can be seen.
			float delay = shotCount > 0 ? 0.0f : ReticleLastShotHideDelay;

			StartCoroutine("HideSequence", delay);
		}

		// Shot icons and the timer disappear at once, even when the reticles fade out over time.
		DestroyShotUI();

		TimeRemainingText.gameObject.SetActive(false);
		mShowing = false;
	}

	private IEnumerator HideSequence(float hideDelay)
	{
		if (hideDelay > 0.0f)
		{
			yield return new WaitForSeconds(hideDelay);
		}

		ButtonHelp.SetActive(false);

		for (int ndx = 0; ndx < ReticleTransforms.Length; ++ndx)
		{
			float delay = ReticleTransitionStagger * (ReticleTransforms.Length - ndx - 1);
			HOTween.Kill(ReticleTransforms[ndx]);
			HOTween.To(ReticleTransforms[ndx], ReticleTransitionDuration,
			           new TweenParms().Prop("localScale", ReticleInitialScale, true).Delay(delay));

			MaterialColorPropertyUpdater propertyUpdater = ReticleTransforms[ndx].GetComponentInChildren<MaterialColorPropertyUpdater>();
			HOTween.Kill(propertyUpdater);
			HOTween.To(propertyUpdater, ReticleTransitionDuration,
			           new TweenParms().Prop("PropertyColor", propertyUpdater.InitialColor.WithAlpha(0.0f)).Delay(delay));
		}

		// Waits until the slowest reticle has finished, which is duration plus the largest
		// stagger: 0.25 + 0.1 × 2 = 0.45 s with 3 reticles and the default values.
		yield return new WaitForSeconds(ReticleTransitionDuration + ReticleTransitionStagger * (ReticleTransforms.Length - 1));

		for (int ndx = 0; ndx < ReticleTransforms.Length; ++ndx)
		{
			ReticleTransforms[ndx].gameObject.SetActive(false);
		}
	}

	void Update()
	{
		if (mShowing && mCurrentlyRunningVRPower != null)
		{
			// "F3" gives three decimals, for example 4.5 shows as "4.500".
			TimeRemainingText.text = mCurrentlyRunningVRPower.GetRemainingDuration().ToString("F3");
			UpdateShotUI(mCurrentlyRunningVRPower.GetRemainingShots());
		}
	}

	public static void SetRunningVRPower(CAbilityVRPower power)
	{
		// A second power can't replace one that is already running. A running power has to be
		// cleared with null first.
		if (mCurrentlyRunningVRPower != null && power != null)
		{
			CLog.Warn("trying to re-set a running VR Power");
			return;
		}

		int remainingShots = 0;
		if (mCurrentlyRunningVRPower != null)
		{
			// Read before the field is cleared, so Hide can choose its delay from the number of
			// shots left unused.
			remainingShots = mCurrentlyRunningVRPower.GetRemainingShots();
		}

		mCurrentlyRunningVRPower = power;
		if (mCurrentlyRunningVRPower != null)
		{
			Instance.Show();
			Instance.SetupShotUI(mCurrentlyRunningVRPower.GetRemainingShots());
		}
		else
		{
			Instance.Hide(false, remainingShots);
		}
	}

	private void SetupShotUI(int numInitialShots)
	{
		for (int ndx = 0; ndx < numInitialShots; ++ndx)
		{
			// Centres the row on the template position. With 3 shots and 0.1 spacing, the offset
			// is -0.1, so the shots sit at -0.1, 0 and 0.1, rotated into the HUD's orientation.
			Vector3 offset = (1 - numInitialShots) * 0.5f * ShotSpacing;
			Vector3 shift = transform.rotation * (offset + (ndx * ShotSpacing));

			GameObject shotUIObject = Instantiate(ShotSocketTemplate,
			                                      ShotSocketTemplate.transform.position + shift,
			                                      ShotSocketTemplate.transform.rotation);
			shotUIObject.transform.parent = transform;
			shotUIObject.SetActive(true);
			mShotSocketObjects.Add(shotUIObject);

			shotUIObject = Instantiate(ShotTemplate, ShotTemplate.transform.position + shift, ShotTemplate.transform.rotation);
			shotUIObject.transform.parent = transform;
			shotUIObject.SetActive(true);
			mShotObjects.Add(shotUIObject);
		}
	}

	private void UpdateShotUI(int numShotsRemaining)
	{
		// Walks backward so RemoveAt doesn't shift the entries still to be visited. Only shot
		// icons at index ≥ remaining shots are removed; the sockets stay until DestroyShotUI.
		for (int ndx = mShotObjects.Count - 1; ndx >= 0; --ndx)
		{
			if (ndx >= numShotsRemaining)
			{
				Destroy(mShotObjects[ndx]);
				mShotObjects.RemoveAt(ndx);
			}
		}
	}

	private void DestroyShotUI()
	{
		mShotObjects.ForEach(item => { Destroy(item); });
		mShotObjects.Clear();

		mShotSocketObjects.ForEach(item => { Destroy(item); });
		mShotSocketObjects.Clear();
	}
}
