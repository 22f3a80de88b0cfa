/*
 * Shows the player's health stat as text. On any frame it drops below the previous value, a sound
 * plays and the text jumps to DamagedScale and DamagedColor and shakes. It then tweens back to
 * unit scale and white.
 */
using UnityEngine;
using Holoville.HOTween;
using DarkTonic.MasterAudio;

public class UIHealthDisplay : MonoBehaviour
{

	public TMPro.TextMeshPro Text;
	public Vector3 DamagedScale = new Vector3 (1.25f, 1.25f, 1.25f);
	public Color DamagedColor = Color.red;
	public float DamageShakeStrength = 0.1f;
	public float DamagedShakeDuration = 0.3f;
	public float DamagedScaleDuration = 0.3f;
	public float DamagedColorFadeDuration = 0.5f;

	/// <summary>
	/// Starting at -1 means the first frame cannot count as damage but still writes the text,
	/// because the values differ.
	/// </summary>
	private float mLastHealth = -1;

	void Update()
	{
		if (CGame.Instance.Player == null)
		{
			return;
		}

		float currentHealth = CGame.Instance.Player.StatElement.GetStat<CStatHealth> ();

		if (currentHealth < mLastHealth)
		{
			DoDamagedVisuals ();
			PlayDamagedSound ();
		}

		if (!Mathf.Approximately (mLastHealth, currentHealth))
		{
			Text.text = currentHealth.ToString ();
		}

		mLastHealth = currentHealth;
	}

	void DoDamagedVisuals()
	{
		// Killing running tweens and resetting the position first keeps repeated hits from
		// stacking shakes or drifting the text.
		HOTween.Kill (Text);
		HOTween.Kill (Text.transform);

		Text.transform.localPosition = Vector3.zero;
		Text.transform.localScale = DamagedScale;
		Text.color = DamagedColor;

		Vector3 shakePosition = Random.insideUnitCircle.normalized * DamageShakeStrength;

		HOTween.Shake (Text.transform, DamagedShakeDuration, 
            new TweenParms().Prop("localPosition", shakePosition, true), 
            0.1f, 0.01f);
        
        
		HOTween.To (Text.transform, DamagedScaleDuration, "localScale", Vector3.one);
		HOTween.To (Text, DamagedColorFadeDuration, "color", new Color (1, 1, 1, 1));
	}

	void PlayDamagedSound()
	{
		MasterAudio.PlaySoundAndForget ("UI health lost");
	}
}
