/*
 * Tower detail card. PopulateInfo shows full stats for towers the player has seen and a locked
 * Unknown card for the rest, switching between the seen and unseen containers and preview art.
 * Only the seen branch calls the base PopulateInfo, since it would overwrite the placeholder name
 * and description.
 */
using UnityEngine;
using TMPro;

public class UIProtoTowerDetails : UIProtoDetails {
	public GameObject SeenContainer;
	public GameObject UnseenContainer;

	public TextMeshPro Level2DescriptionText;
	public TextMeshPro Level3DescriptionText;

	public TextMeshPro PowerText;
	public TextMeshPro RangeText;
	public TextMeshPro CooldownText;
	public TextMeshPro CostText;

	public Transform TowerVisualAnchor;

	protected override void Awake() {

	}

	protected override void Start() {

	}

	protected override void Update() {

	}

	public override void PopulateInfo(CProtoData proto, bool hub) {
		CUnitProto unitProto = proto as CUnitProto;

		// A non-unit proto is logged and the card left untouched.
		if (unitProto == null) {
			CLog.Error("proto is not tower proto");
			return;
		}

		CProgressionElement progression = CGame.Instance.Player.ProgressionElement;
		// No progression data counts as not seen.
		if (progression == null || !progression.HasSeenTowerProto(proto.Name)) {
			CUtility.TMProSetTextSafe(DisplayNameText, "Unknown");
			// Color.red * 0.9f also scales alpha to 0.9, so alpha is reset to 1 afterwards; the
			// outline uses a darker 0.5 red.
			DisplayNameText.color = (Color.red * 0.9f).WithAlpha(1f);
			DisplayNameText.outlineColor = (Color.red * 0.5f).WithAlpha(1f);
			CUtility.TMProSetTextSafe(DescriptionText, "Not yet unlocked");
			DescriptionText.faceColor = Color.gray;
			CUtility.TMProSetTextSafe(Level2DescriptionText, string.Empty);
			CUtility.TMProSetTextSafe(Level3DescriptionText, string.Empty);
			CUtility.TMProSetTextSafe(PowerText, string.Empty);
			CUtility.TMProSetTextSafe(RangeText, string.Empty);
			CUtility.TMProSetTextSafe(CooldownText, string.Empty);
			CUtility.TMProSetTextSafe(CostText, "???");

			if (SeenContainer != null) {
				SeenContainer.SetActive(false);
			}

			if (UnseenContainer != null) {
				UnseenContainer.SetActive(true);
			}

			SpawnVisual(unitProto, TowerVisualAnchor, false, hub);
		}
		else {
			if (SeenContainer != null) {
				SeenContainer.SetActive(true);
			}

			if (UnseenContainer != null) {
				UnseenContainer.SetActive(false);
			}

			SpawnVisual(unitProto, TowerVisualAnchor, true, hub);

			CUtility.TMProSetTextSafe(Level2DescriptionText, "Level 2: " + unitProto.DescriptionLevel2);
			CUtility.TMProSetTextSafe(Level3DescriptionText, "Level 3: " + unitProto.DescriptionLevel3);

			CUtility.TMProSetTextSafe(PowerText, unitProto.StatElementProto.GetStatProtoBaseValue(typeof(CStatPowerProto)).ToString());
			// Range is floored, so a base value of 7.8 shows as 7; power is shown unrounded.
			CUtility.TMProSetTextSafe(RangeText, Mathf.FloorToInt(unitProto.StatElementProto.GetStatProtoBaseValue(typeof(CStatRangeProto))).ToString());
			// Cooldown text is the computed value followed by sec, for example 1.5 sec.
			CUtility.TMProSetTextSafe(CooldownText, unitProto.CalculatePrimaryAbilityCooldown() + " sec");
			CUtility.TMProSetTextSafe(CostText, unitProto.Cost.ToString());

			base.PopulateInfo(proto, hub);
		}
	}
}
