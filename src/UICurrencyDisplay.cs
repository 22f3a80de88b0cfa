/*
 * Shows the player's amount of one currency type and, when it changes, tweens the displayed
 * integer toward the new value over half a second, rewriting the text and playing a rise or fall
 * sound on each frame the display moves.
 */
using UnityEngine;
using Holoville.HOTween;
using DarkTonic.MasterAudio;

/// <summary>
/// Responsible for displaying a currency amount (giving you credits$)
/// and animating the transition between amounts
/// </summary>
public class UICurrencyDisplay : MonoBehaviour
{
	public TMPro.TextMeshPro CurrencyText;
	public eCurrencyType CurrencyType;
	public int ShownAmount;

	private int mLastTargetAmount;
	private int mTargetAmount;
	private int mLastShownAmount;

	void Start()
	{
		CCurrency currency = CGame.Instance.Player.GetCurrency(CurrencyType);

		if (currency != null)
		{
			// All trackers start equal to the real amount, so the first Update sees no change and
			// neither tweens nor plays a sound.
			ShownAmount = mLastShownAmount = mLastTargetAmount = mTargetAmount = (int)currency.Amount;
			CurrencyText.text = ShownAmount.ToString();
		}
	}

	void OnDisable()
	{
		// mTargetAmount is kept, so after re-enabling it differs from the zeroed mLastTargetAmount
		// and the display counts up from 0, for example from 0 to 250 with increase sounds.
		mLastTargetAmount = mLastShownAmount = ShownAmount = 0;
	}

	void Update()
	{
		if (CGame.Instance.Player == null)
		{
			return;
		}

		CCurrency currency = CGame.Instance.Player.GetCurrency(CurrencyType);

		if (currency != null)
		{
			mTargetAmount = (int)currency.Amount;
		}
		
		if (mTargetAmount != mLastTargetAmount)
		{
			mLastTargetAmount = mTargetAmount;

			// Killing the running tween lets the new one start from the currently shown value.
			HOTween.Kill(this);
			HOTween.To(this, 0.5f, "ShownAmount", mTargetAmount);
		}

		if (ShownAmount != mLastShownAmount)
		{
			CurrencyText.text = ShownAmount.ToString();
		}

		//play sound when value goes up/down
		if (mLastShownAmount < ShownAmount)
		{
			MasterAudio.PlaySoundAndForget("UI money increase");
		}
		else if (mLastShownAmount > ShownAmount)
		{
			MasterAudio.PlaySoundAndForget("UI money decrease");
		}
		
		mLastShownAmount = ShownAmount;
	}
}
