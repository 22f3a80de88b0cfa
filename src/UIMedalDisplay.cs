/*
 * Shows the medal earned on one map. Start reads that map's progress from the player's profile and
 * passes its medal to SetMedal, which shows or hides the visuals and picks the medal material.
 */
using UnityEngine;

public class UIMedalDisplay : MonoBehaviour {
	public string TargetMapProtoName;

	public GameObject VisualRoot;
	public MeshRenderer MedalRenderer;

	public GameObject[] GoldMedalObjects;
	public GameObject[] SilverMedalObjects;
	public GameObject[] BronzeMedalObjects;

	void Start() {
		CProgressionElement progression = CGame.Instance.Player.ProgressionElement;
		// No profile or no progress for the map leaves the display as set up in the scene.
		if (progression != null) {
			CMapProgress mapProgress = progression.GetMapProgress(TargetMapProtoName);
			if (mapProgress != null) {
				SetMedal(mapProgress.Medal);
			}
		}
	}

	public void SetMedal(eMedal medal) {
		// None hides the whole visual and, having no case in the switch, leaves the material
		// unchanged.
		VisualRoot.SetActive(medal != eMedal.None);

		foreach (GameObject gameObject in GoldMedalObjects) {
			gameObject.SetActive(medal == eMedal.Gold);
		}

		foreach (GameObject gameObject in SilverMedalObjects) {
			gameObject.SetActive(medal == eMedal.Silver);
		}

		foreach (GameObject gameObject in BronzeMedalObjects) {
			gameObject.SetActive(medal == eMedal.Bronze);
		}

		switch (medal) {
			case eMedal.Bronze:
				MedalRenderer.sharedMaterial = GameHook.Instance.BronzeMedalMat;
				break;
			case eMedal.Silver:
				MedalRenderer.sharedMaterial = GameHook.Instance.SilverMedalMat;
				break;
			case eMedal.Gold:
				MedalRenderer.sharedMaterial = GameHook.Instance.GoldMedalMat;
				break;
		}
	}
}
