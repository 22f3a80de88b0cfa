/*
 * Shows the current map's elapsed time as minutes and zero-padded seconds. Each label is rewritten
 * only when its value changes. For example, 125.7 s truncates to 125, which gives "2" and "05".
 */
using UnityEngine;
using TMPro;

public class UITimeDisplay : MonoBehaviour
{
	public TextMeshPro TextSeconds;
	public TextMeshPro TextMinutes;

	/// <summary>
	/// Starting at -1 forces both labels to be written on the first frame that has a map.
	/// </summary>
	protected int mPreviousSeconds = -1;
	protected int mPreviousMinutes = -1;

	private void Update()
	{
		if (CGame.Instance.CurrentMap == null)
		{
			return;
		}

		float elapsedTime = CGame.Instance.CurrentMap.ElapsedTime;
		int currMinutes = ((int)elapsedTime) / 60;
		int currSeconds = ((int)elapsedTime) % 60;
		if (currSeconds != mPreviousSeconds)
		{
			TextSeconds.text = currSeconds.ToString("D2");
		}
		if (currMinutes != mPreviousMinutes)
		{
			TextMinutes.text = currMinutes.ToString();
		}
		mPreviousSeconds = currSeconds;
		mPreviousMinutes = currMinutes;
	}
}
