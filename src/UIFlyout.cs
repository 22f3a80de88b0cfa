using UnityEngine;

/// <summary>
/// Responsible for displaying a flyout amount on the board in response to dying/gaining
/// money probably
/// </summary>
public class UIFlyout : MonoBehaviour
{
	public TMPro.TextMeshPro AmountTextLabel;
	public Color GainColor;
	public Color LossColor;

	public void Setup(int amount, bool gained)
	{
		if (AmountTextLabel != null)
		{
			string amountString = string.Format("{0}{1}", gained ? "+" : "-", amount.ToString("F0"));
			AmountTextLabel.text = amountString;
			AmountTextLabel.color = gained ? GainColor : LossColor;
		}
	}
}
