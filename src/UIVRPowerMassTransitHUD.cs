/*
 * Shows the ground reticle for the mass transit VR power. The reticle is sized from the power's
 * launch area and kept under the HUD's horizontal position and facing. SetRunningVRPower shows it
 * when a power starts and hides it when passed null. While it is showing, LateUpdate yaws it to
 * the HUD's forward direction and drops it onto the ground found by a downward raycast.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Holoville.HOTween;

public class UIVRPowerMassTransitHUD : MonoBehaviour
{
	public Transform GroundReticleRoot;
	public Transform RotationRoot;

	private bool mShowing;
	private LayerMask mGroundLayerMask;

	private static CAbilityVRPowerMassTransit mCurrentlyRunningVRPower;

	public static UIVRPowerMassTransitHUD Instance { get; protected set; }
	public bool Showing { get { return mShowing; } }

	void Awake()
	{
		Instance = this;
		// Builds a mask with only the "Default" layer's bit set, so the ground raycast hits only
		// that layer.
		mGroundLayerMask = 1 << LayerMask.NameToLayer("Default");
		Hide(true);
	}

	void Start()
	{
	}

	public void ToggleVisibility()
	{
		if (Showing)
		{
			Hide(false);
		}
		else
		{
			Show();
		}
	}

	public void Show()
	{
		StopCoroutine("HideSequence");

		// Show reads the running power's proto, so it requires a power to have been set through
		// SetRunningVRPower. The launch area width and depth become the reticle's x and z scale.
		GroundReticleRoot.localScale = new Vector3(mCurrentlyRunningVRPower.GetProto().LaunchAreaWidth,
		        1.0f, mCurrentlyRunningVRPower.GetProto().LaunchAreaDepth);
		Vector3 p = GroundReticleRoot.localPosition;
		p.z = mCurrentlyRunningVRPower.GetProto().LaunchAreaCenter.z;
		GroundReticleRoot.localPosition = p;
		GroundReticleRoot.gameObject.SetActive(true);

		mShowing = true;
	}

	public void Hide(bool immediate = false)
	{
		if (immediate)
		{
			GroundReticleRoot.gameObject.SetActive(false);
		}
		else
		{
			// With no delay, the coroutine reaches the deactivation before any yield, so the
			// reticle is hidden during this call.
			StartCoroutine("HideSequence", 0);
		}
		
		mShowing = false;
	}

	private IEnumerator HideSequence(float hideDelay)
	{
		if (hideDelay > 0.0f)
		{
			yield return new WaitForSeconds(hideDelay);
		}

		GroundReticleRoot.gameObject.SetActive(false);
	}

	void LateUpdate()
	{
		if (mShowing)
		{
			// rotate the reticle parent to match us
			Vector3 projForward = Vector3.Scale(transform.forward, new Vector3(1.0f, 0.0f, 1.0f));
			RotationRoot.rotation = Quaternion.LookRotation(projForward);
			RotationRoot.position = new Vector3(transform.position.x, RotationRoot.position.y, transform.position.z);

			// cast a ray to the ground and update the reticle's position
			RaycastHit hitInfo;
			// Only hits within 15 units below the HUD count. When nothing is hit, the reticle
			// keeps its previous height.
			if (Physics.Raycast(transform.position, Vector3.down, out hitInfo, 15.0f, mGroundLayerMask))
			{
				GroundReticleRoot.position = new Vector3(GroundReticleRoot.position.x, hitInfo.point.y,
					GroundReticleRoot.position.z);
			}
		}
	}

	public static void SetRunningVRPower(CAbilityVRPowerMassTransit power)
	{
		// The static entry point does nothing if no HUD instance has woken yet.
		if (Instance == null)
		{
			return;
		}

		if (mCurrentlyRunningVRPower != null && power != null)
		{
			CLog.Warn("trying to re-set a running VR Power");
			return;
		}

		mCurrentlyRunningVRPower = power;
		if (mCurrentlyRunningVRPower != null)
		{
			Instance.Show();
		}
		else
		{
			Instance.Hide();
		}
	}
}
