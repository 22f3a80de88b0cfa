/*
 * Drives the energy HUD from the fraction of the player's energy stat. The bar scales vertically
 * with that fraction. At full energy the icon pulses, the power name switches to the active
 * colors, and activation help appears unless the VR power is in use. Reaching full plays a
 * one-shot sound and starts an idle loop. The loop's handle is kept so it can be faded out when
 * energy drops, when the map is missing or finished, or when the component is disabled.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class UIEnergyDisplay : MonoBehaviour
{
	public Transform BarScaleRoot;
	public SpriteRenderer EnergyIconSpriteRenderer;
	public GameObject EnergyFullFX;
	public GameObject ActivationHelp;
	public GameObject UsageHelpText;
	public TMPro.TextMeshPro PowerNameText;
	public Color TextColorActive;
	public Color TextColorInactive;
	public Color TextOutlineColorActive;
	public Color TextOutlineColorInactive;

	public float IconPulseStrengthMin = 0.5f;
	public float IconPulseStrengthMax = 1.0f;
	public float IconPulseFrequency = 4.0f;

	private Color mIconColor;
	private float mPreviousEnergyFraction;
	private PlaySoundResult mEnergyFullIdleSound;

	void Start()
	{
		//never show this, its only for GearVR atm
		UsageHelpText.SetActive (false);
	}

	void OnDisable()
	{
		StopEnergyFullIdleSound ();
	}

	void Update()
	{
		if (CGame.Instance.Player == null)
		{
			return;
		}

		bool disableSounds = CGame.Instance.CurrentMap == null || CGame.Instance.CurrentMap.IsFinished;

		if (disableSounds)
		{
			StopEnergyFullIdleSound ();
		}

		CStatEnergy energyStat = CGame.Instance.Player.StatElement.GetStat<CStatEnergy> ();

		float fraction = energyStat.GetFraction ();
		BarScaleRoot.localScale = new Vector3 (1, fraction, 1);
		BarScaleRoot.gameObject.SetActive (fraction > 0);

		if (fraction >= 1.0f)
		{
			// Brightness oscillates between min and max; with 0.5 and 1.0, a sine of 0 gives 0.5 +
			// 0.5 * 0.5 * 1 = 0.75. Only r, g and b are written, so alpha keeps whatever the last
			// assignment left.
			mIconColor.r = mIconColor.g = mIconColor.b = IconPulseStrengthMin + (IconPulseStrengthMax - (IconPulseStrengthMin)) * 0.5f * (1.0f + Mathf.Sin (Time.realtimeSinceStartup * IconPulseFrequency));

			ActivationHelp.SetActive (!CGame.Instance.Player.UsingVRPower);
			PowerNameText.color = TextColorActive;
			PowerNameText.outlineColor = TextOutlineColorActive;

			// Only on the frame the fraction reaches 1 from below, so the sounds start once per
			// fill and not on every full frame.
			if (mPreviousEnergyFraction < 1.0f && !disableSounds)
			{
				MasterAudio.PlaySound3DAndForget ("UI energy full", transform);
				mEnergyFullIdleSound = MasterAudio.PlaySound ("UI energy full idle");
			}
		}
		else
		{
			mIconColor = Color.gray;
			ActivationHelp.SetActive (false);
			EnergyFullFX.SetActive (false);
			PowerNameText.color = TextColorInactive;
			PowerNameText.outlineColor = TextOutlineColorInactive;
			StopEnergyFullIdleSound ();
		}

		EnergyIconSpriteRenderer.color = mIconColor;
		mPreviousEnergyFraction = fraction;
	}

	private void StopEnergyFullIdleSound()
	{
		if (mEnergyFullIdleSound != null)
		{
			mEnergyFullIdleSound.ActingVariation.FadeOutNow ();
			mEnergyFullIdleSound = null;
		}
	}
}
