/*
 * Hub panel that lists ten vehicle types, including four bosses. Awake looks up their protos by
 * name, and Start spawns one detail card per proto under the first anchor, filled by
 * UIProtoVehicleDetails with the hub layout.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIHubVehicleInfo : UIHubInfo {
	public GameObject VehicleInfoPrefab;
	public Transform FirstInfoAnchor;
	public Vector2 InfoSpacing;

	private List<CUnitProto> mVehicleProtosToShow = new List<CUnitProto>();

	/// <summary>
	/// Order here sets card order; a lookup that is not a CUnitProto adds null, which the details
	/// card rejects with an error.
	/// </summary>
	protected override void Awake() {
		mVehicleProtosToShow.Add(CGame.GameDB.GetProto<CEntityProto>("VehicleStandard") as CUnitProto);
    mVehicleProtosToShow.Add(CGame.GameDB.GetProto<CEntityProto>("VehicleFast") as CUnitProto);
    mVehicleProtosToShow.Add(CGame.GameDB.GetProto<CEntityProto>("VehicleSoaker") as CUnitProto);
    mVehicleProtosToShow.Add(CGame.GameDB.GetProto<CEntityProto>("VehicleArmored") as CUnitProto);
    mVehicleProtosToShow.Add(CGame.GameDB.GetProto<CEntityProto>("VehicleAerialStandard") as CUnitProto);
		mVehicleProtosToShow.Add(CGame.GameDB.GetProto<CEntityProto>("VehicleZoomer") as CUnitProto);
    mVehicleProtosToShow.Add(CGame.GameDB.GetProto<CEntityProto>("VehicleBoss1") as CUnitProto);
    mVehicleProtosToShow.Add(CGame.GameDB.GetProto<CEntityProto>("VehicleBoss2") as CUnitProto);
    mVehicleProtosToShow.Add(CGame.GameDB.GetProto<CEntityProto>("VehicleBoss3") as CUnitProto);
    mVehicleProtosToShow.Add(CGame.GameDB.GetProto<CEntityProto>("VehicleBoss4") as CUnitProto);

    base.Awake();
  }

	protected override void Start() {
		for (int i = 0; i < mVehicleProtosToShow.Count; ++i) {
			GameObject infoObject = CUtility.InstantiateAsChild(VehicleInfoPrefab, FirstInfoAnchor);
			
			// Same two-column grid as the tower panel: index 9 lands in column 1, row 4, at
			// (InfoSpacing.x, -4 * InfoSpacing.y), so ten vehicles take five rows.
			Vector3 infoPosition = new Vector3(
				InfoSpacing.x * (i % 2),
				-InfoSpacing.y * (i / 2),
				0f
			);

			infoObject.transform.localPosition = infoPosition;

			UIProtoVehicleDetails detailsPopulator = infoObject.GetComponent<UIProtoVehicleDetails>();
			detailsPopulator.PopulateInfo(mVehicleProtosToShow[i], hub: true);
		}

		base.Start();
	}
}
