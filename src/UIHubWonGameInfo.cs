/*
 * Hub panel whose MarkCompleted switches on every listed follow-up object.
 */
using UnityEngine;

public class UIHubWonGameInfo : UIHubInfo {
	public GameObject[] ObjectsToShowAfterText;

	private void MarkCompleted() {
		foreach (var gameObject in ObjectsToShowAfterText) {
			gameObject.SetActive(true);
		}
	}
}
