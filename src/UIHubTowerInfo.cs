/*
 * Hub panel that lists eight tower types. Awake looks up their protos by name, and Start spawns
 * one detail card per proto under the first anchor, filling each through UIProtoTowerDetails.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIHubTowerInfo : UIHubInfo {
	public GameObject TowerInfoPrefab;
	public Transform FirstInfoAnchor;
	public Vector2 InfoSpacing;

	private List<CUnitProto> mTowerProtosToShow = new List<CUnitProto>();

	/// <summary>
	/// The list must be filled here, before Start builds the cards; a lookup that is not a
	/// CUnitProto adds null.
	/// </summary>
	protected override void Awake() {
		mTowerProtosToShow.Add(CGame.GameDB.GetProto<CEntityProto>("BulletTower") as CUnitProto);
		mTowerProtosToShow.Add(CGame.GameDB.GetProto<CEntityProto>("MissileTower") as CUnitProto);
		mTowerProtosToShow.Add(CGame.GameDB.GetProto<CEntityProto>("RailgunTower") as CUnitProto);
		mTowerProtosToShow.Add(CGame.GameDB.GetProto<CEntityProto>("FrostTower") as CUnitProto);
		mTowerProtosToShow.Add(CGame.GameDB.GetProto<CEntityProto>("AntiAirTower") as CUnitProto);
		mTowerProtosToShow.Add(CGame.GameDB.GetProto<CEntityProto>("PlasmaTower") as CUnitProto);
		mTowerProtosToShow.Add(CGame.GameDB.GetProto<CEntityProto>("MortarTower") as CUnitProto);
    mTowerProtosToShow.Add(CGame.GameDB.GetProto<CEntityProto>("ChargerTower") as CUnitProto);

		base.Awake();
	}

	protected override void Start() {
		for (int i = 0; i < mTowerProtosToShow.Count; ++i) {
			GameObject infoObject = CUtility.InstantiateAsChild(TowerInfoPrefab, FirstInfoAnchor);

			// Two columns, with rows growing downward: index 5 gives column 1, row 2, so
			// (InfoSpacing.x, -2 * InfoSpacing.y); eight towers fill four rows.
			Vector3 infoPosition = new Vector3(
				InfoSpacing.x * (i % 2),
				-InfoSpacing.y * (i / 2),
				0f
			);

			infoObject.transform.localPosition = infoPosition;

			UIProtoTowerDetails detailsPopulator = infoObject.GetComponent<UIProtoTowerDetails>();
			detailsPopulator.PopulateInfo(mTowerProtosToShow[i], hub: true);
		}

		base.Start();
	}
}
