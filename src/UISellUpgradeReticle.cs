/*
 * Drives a tower's sell/upgrade reticle, which shows the tower name, the sell and upgrade costs,
 * and the sell and upgrade controls. Setup binds the tower, and then LateUpdate refreshes the name
 * and cost labels and toggles the child objects every frame. What is visible depends on
 * ShowDetails and ShowSellConfirmation, which are set from outside, and on the current map state.
 * Setup must run before the first LateUpdate, because UpdateTowerInfo reads mTower without a null
 * check.
 */
using UnityEngine;
using TMPro;
using Holoville.HOTween;

public class UISellUpgradeReticle : MonoBehaviour
{
	public GameObject BaseVisualObject;
	public GameObject SellTowerObject;
	public GameObject ConfirmSellTowerObject;
	public TextMeshPro SellCostLabel;

	public GameObject UpgradeTowerObject;
	public TextMeshPro UpgradeCostLabel;

	public GameObject TowerInfoObject;
	public TextMeshPro TowerNameText;

	protected CUnit mTower;
	/// <summary>
	/// Last values written to the cost labels, so a label's text is only reassigned when the
	/// tower's cost changes.
	/// </summary>
	protected uint mCachedSellCostAmount;
	protected uint mCachedUpgradeCostAmount;

	/// <summary>
	/// Level seen on the previous refresh, compared in UpdateTowerInfo to detect an upgrade.
	/// </summary>
	protected uint mLastTowerLevel = 1;
	protected Color mDefaultUpgradeTextFaceColor;

	public bool ShowDetails { get; set; }
	public bool ShowSellConfirmation { get; set; }

	private void Start()
	{
		// Captures the label's authored colour so it can be restored after it has been tinted red
		// for an unaffordable upgrade.
		mDefaultUpgradeTextFaceColor = UpgradeCostLabel.faceColor;
	}

	void OnDisable()
	{
		BaseVisualObject.SetActive(false);
		SellTowerObject.SetActive(false);
		UpgradeTowerObject.SetActive(false);
		TowerInfoObject.SetActive(false);
	}

	public void Setup( CUnit tower, bool showDetails )
	{
		mTower = tower;
		ShowDetails = showDetails;
		// Seeding the last level from the tower keeps the first UpdateTowerInfo call from playing
		// the upgrade pop.
		mLastTowerLevel = tower.GetUpgradeLevel();

		UpdateTowerInfo();
		UpdateAmounts();
	}

	void LateUpdate()
	{
		UpdateTowerInfo();
		UpdateAmounts();
		ShowHideReticleObjects();
	}

	void UpdateTowerInfo()
	{
		uint currUpgradeLevel = mTower.GetUpgradeLevel();

		if (currUpgradeLevel <= 1)
		{
			TowerNameText.text = mTower.GetProto().GetDisplayName();
		}
		else
		{
			// For example, a level 3 tower shows its display name followed by " 3". Level 1 or
			// lower shows the bare name.
			TowerNameText.text = string.Format("{0} {1}", mTower.GetProto().GetDisplayName(), currUpgradeLevel);
		}

		if (currUpgradeLevel != mLastTowerLevel)
		{
			// When the level changes, the name tweens from 0.9 scale back to its current scale
			// over 0.15 s as upgrade feedback.
			HOTween.From(TowerNameText.transform, 0.15f, "localScale",
			             Vector3.one * 0.9f, false, EaseType.EaseOutQuad, 0f);
		}

		mLastTowerLevel = currUpgradeLevel;
	}

	void UpdateAmounts()
	{
		if (mTower == null)
		{
			return;
		}

		uint currSellCostAmount = mTower.GetSellCostAmount();
		if (mCachedSellCostAmount != currSellCostAmount)
		{
			mCachedSellCostAmount = currSellCostAmount;
			SellCostLabel.text = currSellCostAmount.ToString();
		}

		uint currUpgradeCostAmount = mTower.GetUpgradeCostAmount();
		if (mCachedUpgradeCostAmount != currUpgradeCostAmount)
		{
			mCachedUpgradeCostAmount = currUpgradeCostAmount;
			UpgradeCostLabel.text = currUpgradeCostAmount.ToString();
		}
	}

	void ShowHideReticleObjects()
	{
		CMap currMap = CGame.Instance.CurrentMap;
		if (CGame.Instance.CurrentMap == null || mTower == null)
		{
			return;
		}
		// The base visual and the details group are mutually exclusive. The sell confirmation
		// replaces both the sell and upgrade controls, and the upgrade control also needs upgrades
		// remaining.
		bool showDetailsObject = !ShowDetails;
		bool showSellObject = ShowDetails && !ShowSellConfirmation;
		bool showSellConfirmObject = ShowSellConfirmation;
		bool showUpgradeObject = ShowDetails && !ShowSellConfirmation && mTower.HasUpgradesRemaining();
		bool showTowerObject = ShowDetails;

		switch (currMap.State)
		{
			// Once the map is won or lost, the sell, confirm and upgrade controls are hidden, but
			// the base visual and tower info still follow ShowDetails.
			case eMapState.Won:
			case eMapState.Lost:
				showSellObject = showSellObject = showSellConfirmObject = showUpgradeObject = false;
				break;
			default:
				// Update upgrade cost label color
				bool canAfford = CGame.Instance.Player.CanAfford(mTower.GetUpgradeCost());
				// Red signals that the player cannot afford the upgrade cost.
				UpgradeCostLabel.faceColor = canAfford ? mDefaultUpgradeTextFaceColor : Color.red;
				break;
		}

		BaseVisualObject.SetActive(showDetailsObject);
		SellTowerObject.SetActive(showSellObject);
		ConfirmSellTowerObject.SetActive(showSellConfirmObject);
		UpgradeTowerObject.SetActive(showUpgradeObject);
		TowerInfoObject.SetActive(showTowerObject);
	}
}
