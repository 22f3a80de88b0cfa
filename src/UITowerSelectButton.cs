/*
 * A world-space button for one tower type in the build menu. SetTowerProto fills in its name,
 * cost, 3D preview and tooltip. Update dims the text when the button isn't the selected tower,
 * reddens the cost when the player can't afford it, and closes the tooltip on other input. A
 * Select press on an unselected button selects its tower, and a press on the already-selected
 * button opens its help tooltip.
 */
using UnityEngine;
using TMPro;
using InControl;

public class UITowerSelectButton : UIWorldButton
{
	public TextMeshPro TowerName;
	public TextMeshPro TowerCost;
	public Transform VisualAttachAnchor;
	public UIProtoTowerDetails TowerTooltip;
	public GameObject HoveredObject;
	public TextMeshPro HoveredLabel;
	public float UnselectedTextColorFraction = 0.6f;

	protected GameObject mTowerUIVisual;
	protected Color mDefaultNameColor;
	protected Color mDefaultCostColor;
	protected CCostCurrencyProto mCachedTowerCost;

	protected UITowerVisual mTowerVisualComponent;

	public CUnitProto TowerProto { get; protected set; }
	/// <summary>
	/// Set when Update closes the tooltip, so that the same frame's Select press can't reopen it
	/// straight away.
	/// </summary>
	protected bool mHidTooltipThisUpdate = false;

	public void SetTowerProto(CUnitProto towerProto)
	{
		TowerProto = towerProto;

		if (TowerProto == null)
		{
			return;
		}

		TowerName.text = TowerProto.GetDisplayName();
		mDefaultNameColor = TowerName.color;

		// The cast leaves null for a cost that isn't a currency cost; this is the value CanAfford
		// is checked against each frame.
		mCachedTowerCost = towerProto.Cost as CCostCurrencyProto;
		TowerCost.text = TowerProto.Cost.ToString();
		mDefaultCostColor = TowerCost.color;

		if (!string.IsNullOrEmpty(TowerProto.UIVisualPrefabName))
		{
			// The preview is parented to the anchor so it follows the button.
			mTowerUIVisual = Instantiate(CResourceCache.Load(TowerProto.UIVisualPrefabName), VisualAttachAnchor.position, VisualAttachAnchor.rotation) as GameObject;
			mTowerUIVisual.transform.parent = VisualAttachAnchor;

			mTowerVisualComponent = mTowerUIVisual.GetComponent<UITowerVisual>();
		}

		TowerTooltip.PopulateInfo(TowerProto, false);
	}

	protected override void Update()
	{
		mHidTooltipThisUpdate = false;

		bool selected = UIHUDController.Instance.GetSelectedTowerProto() == TowerProto;
		SelectedVisual.SetActive(selected);
		// Color times float scales every channel, including alpha. With the default fraction, a
		// white name becomes (0.6, 0.6, 0.6, 0.6) while the button is unselected.
		TowerName.color = mDefaultNameColor * (selected ? 1.0f : UnselectedTextColorFraction);
		Color currCostColor = CGame.Instance.Player.CanAfford(mCachedTowerCost) ? mDefaultCostColor : Color.red;
		TowerCost.color = currCostColor * (selected ? 1.0f : UnselectedTextColorFraction);

		if (mTowerVisualComponent != null)
		{
			mTowerVisualComponent.SetVisual(mHovered, selected);
		}

		// cancel the tooltip if we pressed on another button or another tower select button
		InputDevice device = InputManager.ActiveDevice;
		if (IsTooltipVisible())
		{
			// Any button or bumper press closes the open tooltip, as does another tower becoming
			// selected.
			if (device.AnyButton.WasPressed || device.LeftBumper.WasPressed || device.RightBumper.WasPressed
			    || UIHUDController.Instance.GetSelectedTowerProto() != TowerProto)
			{
				ShowTooltip(null);
				mHidTooltipThisUpdate = true;
			}
		}

		HoveredObject.SetActive(mHovered);
		// The hover label tells the player what Select will do: "Help" opens the tooltip of the
		// already-selected tower.
		HoveredLabel.text = selected ? "Help" : "Select";

		base.Update();
	}

	protected override bool OnSelectableActivated(Selectable selectable, string command)
	{
		if (!mActive)
		{
			return false;
		}

		if (string.Compare(command, "Select") == 0)
		{
			if (UIHUDController.Instance.GetSelectedTowerProto() == TowerProto)
			{
				if (!IsTooltipVisible() && !mHidTooltipThisUpdate)
				{
					// BroadcastMessage calls ShowTooltip on every sibling button. Each one shows
					// its tooltip only if it was passed as the argument, so all other tooltips
					// close.
					transform.parent.BroadcastMessage("ShowTooltip", this);
				}
				return true;
			}

			UIHUDController.Instance.SelectTowerProto(TowerProto);
			return true;
		}

		return base.OnSelectableActivated(selectable, command);
	}

	private void ShowTooltip(UITowerSelectButton showOnButton)
	{
		TowerTooltip.gameObject.SetActive(showOnButton == this);
	}

	private bool IsTooltipVisible()
	{
		return TowerTooltip.gameObject.activeSelf;
	}

	protected override float GetHoveredColorMultiplier()
	{
		return 1.25f;
	}
}
