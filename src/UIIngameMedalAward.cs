/*
 * Shows an awarded medal in game. SetMedal turns on the standard visuals and hides the demo ones,
 * then enables only the object group for the given medal. It also puts the matching shared
 * material on the first mesh renderer under the standard object and toggles the new-medal markers.
 */
using UnityEngine;

public class UIIngameMedalAward : MonoBehaviour {
	public GameObject StandardObject;
  public GameObject DemoObject;

	public GameObject[] GoldMedalObjects;
	public GameObject[] SilverMedalObjects;
	public GameObject[] BronzeMedalObjects;

	public GameObject[] NewMedalAwardedObjects;

  public Color MedalColorBronze = new Color(0.5f, 0.25f, 0f);
  public Color MedalSpecColorBronze = new Color(0.5f, 0.25f, 0f);

  public Color MedalColorSilver = new Color(0.8f, 0.8f, 0.8f);
  public Color MedalSpecColorSilver = new Color(0.5f, 0.5f, 0.5f);

  public Color MedalColorGold = new Color(0.5f, 0.5f, 0f);
  public Color MedalSpecColorGold = new Color(0.5f, 0.5f, 0f);

	void Awake() {
		//Setup default visuals.
		SetMedal(eMedal.Gold, true);
	}

	/// <summary>
	/// Setting sharedMaterial swaps the material asset on the renderer without making a
	/// per-instance copy. A medal other than Bronze, Silver or Gold keeps the current material.
	/// </summary>
	public void SetMedal(eMedal medal, bool newMedal) {
		GameObject targetObject = StandardObject;
    StandardObject.SetActive(true);
    DemoObject.SetActive(false);

		foreach (GameObject gameObject in GoldMedalObjects) {
			gameObject.SetActive(medal == eMedal.Gold);
		}

		foreach (GameObject gameObject in SilverMedalObjects) {
			gameObject.SetActive(medal == eMedal.Silver);
		}

		foreach (GameObject gameObject in BronzeMedalObjects) {
			gameObject.SetActive(medal == eMedal.Bronze);
		}

    MeshRenderer medalMesh = targetObject.GetComponentInChildren<MeshRenderer>();
		switch (medal) {
			case eMedal.Bronze:
				medalMesh.sharedMaterial = GameHook.Instance.BronzeMedalMat;
				break;
			case eMedal.Silver:
				medalMesh.sharedMaterial = GameHook.Instance.SilverMedalMat;
				break;
			case eMedal.Gold:
				medalMesh.sharedMaterial = GameHook.Instance.GoldMedalMat;
				break;
		}

		// Shown for a newly earned medal, hidden otherwise.
		foreach (GameObject gameObject in NewMedalAwardedObjects) {
			gameObject.SetActive(newMedal);
		}
	}
}
