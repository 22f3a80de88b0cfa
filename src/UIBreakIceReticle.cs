/*
 * Shows the cost of breaking ice on a label, set once through Setup. Each LateUpdate hides the
 * whole visual when the current map is won or lost, and otherwise tints the cost red while the
 * player cannot afford it.
 */
using UnityEngine;

public class UIBreakIceReticle : MonoBehaviour
{


	private Color mDefaultBreakTextFaceColor;

	public GameObject RootVisualObject;
	public TMPro.TextMeshPro BreakCostLabel;
	private CCostCurrencyProto mCost;

	void Start()
	{
		// Captured in Start so the label's own color can be restored after it has been turned red.
		mDefaultBreakTextFaceColor = BreakCostLabel.faceColor;
	}

	public void Setup(CCostCurrencyProto costProto)
	{
		if (costProto == null)
		{
			CLog.Error ("no break ice cost proto but creating a break ice reticle");
			return;
		}

		mCost = costProto;

		UpdateAmounts ();
	}


	void LateUpdate()
	{
		ShowHideReticleObjects ();
	}

	void UpdateAmounts()
	{
		BreakCostLabel.text = mCost.ToString ();
	}

	void ShowHideReticleObjects()
	{
		CMap map = CGame.Instance.CurrentMap;

		if (CGame.Instance.CurrentMap == null)
		{
			return;
		}


		bool showUI = true;

		switch (map.State)
		{
		case eMapState.Won:
		case eMapState.Lost:
			showUI = false;
			break;
		
		default:
			bool canAfford = CGame.Instance.Player.CanAfford (mCost);
			BreakCostLabel.faceColor = canAfford ? mDefaultBreakTextFaceColor : Color.red;
			break;	
		}
		RootVisualObject.SetActive (showUI);

	}
}
