/*
 * Vehicle detail card. Unseen vehicles get an Unknown placeholder. Seen ones show the base name
 * and description plus a value line from the vehicle's loot table, such as +25 next to the
 * currency icon.
 */
using UnityEngine;
using TMPro;

public class UIProtoVehicleDetails : UIProtoDetails {
	public string VehicleProtoName;
	public GameObject SeenContainer;
	public GameObject UnseenContainer;

	public TextMeshPro ValueText;
	public GameObject ValueIcon;

	public Transform VehicleVisualAnchor;

	public override void PopulateInfo(CProtoData proto, bool hub) {
		CUnitProto unitProto = proto as CUnitProto;

		if (unitProto == null) {
			CLog.Error("proto is not unit proto");
			return;
		}

		CProgressionElement progression = CGame.Instance.Player.ProgressionElement;
		// As on the tower card, missing progression counts as not seen, and the base PopulateInfo
		// is skipped so it cannot overwrite the placeholder.
		if (progression == null || !progression.HasSeenVehicleProto(proto.Name)) {
			DisplayNameText.text = "Unknown";
			DisplayNameText.color = (Color.red * 0.9f).WithAlpha(1f);
			DisplayNameText.outlineColor = (Color.red * 0.5f).WithAlpha(1f);
			DescriptionText.text = "???";
			DescriptionText.faceColor = Color.gray;
			SetVehicleValueText(string.Empty);

			SeenContainer.SafeSetActive(false);
			UnseenContainer.SafeSetActive(true);

			SpawnVisual(unitProto, VehicleVisualAnchor, seen: false, hub: hub);
		}
		else {
			SeenContainer.SafeSetActive(true);
			UnseenContainer.SafeSetActive(false);

			SpawnVisual(unitProto, VehicleVisualAnchor, seen: true, hub: hub);

			if (ValueText != null) {
				CLootTableProto lootProto = CGame.GameDB.GetProto<CLootTableProto>(unitProto.LootTable);
				if (lootProto != null) {
					// Only the first currency reward of the table is shown; no loot table or no
					// currency reward leaves the value empty.
					CCurrency currencyReward = lootProto.GenerateFirstCurrencyReward();
					if (currencyReward != null) {
						SetVehicleValueText("+" + currencyReward.Amount);
					}
					else {
						SetVehicleValueText(string.Empty);
					}
				}
				else {
					SetVehicleValueText(string.Empty);
				}
			}

			base.PopulateInfo(proto, hub);
		}
	}

	/// <summary>
	/// The icon is shown only when there is text, so an empty value hides both.
	/// </summary>
	private void SetVehicleValueText(string valueText) {
		ValueText.text = valueText;
		ValueIcon.SetActive(!string.IsNullOrEmpty(valueText));
	}
}
