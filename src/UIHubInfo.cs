/*
 * Base for hub info panels: Start shows the full-version content and hides the demo content, and
 * the app button steps back through the hub's panel history.
 */
using UnityEngine;

public class UIHubInfo : MonoBehaviour {
	public GameObject DemoRoot;
	public GameObject FullVersionRoot;

	protected virtual void Awake() {

	}

	protected virtual void Start() {
		if (FullVersionRoot != null) {
			FullVersionRoot.SetActive(true);
		}

		if (DemoRoot != null) {
			DemoRoot.SetActive(false);
		}
	}

	protected virtual void OnEnable() {

	}

	protected virtual void OnDisable() {

	}

	private bool OnBackPressed() {
		UIHub.ShowInfoUI(null);
		return true;
	}

	protected virtual void Update() {
		if (GvrController.AppButtonUp) {
			//Click back button.
			OnBackPressed();
		}
	}
}
