/*
 * Base detail card for a proto. PopulateInfo fills the name and description text, and SpawnVisual
 * places the unit's preview prefab under an anchor, choosing seen or unseen art and hub images.
 */
using UnityEngine;
using TMPro;

public class UIProtoDetails : MonoBehaviour {
	public TextMeshPro DisplayNameText;
	public TextMeshPro DescriptionText;

	protected virtual void Awake() {

	}

	protected virtual void Start() {

	}

	protected virtual void Update() {

	}

	public virtual void PopulateInfo(CProtoData proto, bool hub) {
		if (DisplayNameText != null) {
			DisplayNameText.text = proto.GetDisplayName();
		}

		if (DescriptionText != null) {
			if (proto is CEntityProto && (proto as CEntityProto).EntityFlags.Contains(eEntityFlag.Boss)) {
				// Bosses get an orange BOSS: label with the description after it in white, using
				// TextMeshPro color tags.
				DescriptionText.text = "<color=orange>BOSS:<color=white> " + proto.Description;
			}
			else {
				DescriptionText.text = proto.Description;
			}
		}
	}

	protected void SpawnVisual(CUnitProto proto, Transform anchor, bool seen, bool hub) {
		if (anchor == null) {
			return;
		}

		string prefabName;
		if (seen) {
			prefabName = proto.UIVisualPrefabName;
		}
		else {
			prefabName = proto.UIVisualPrefabNameUnseen;
		}

		if (!string.IsNullOrEmpty(prefabName)) {
			GameObject visualObject =
				Instantiate(CResourceCache.Load(prefabName), anchor.position, anchor.rotation) as GameObject;
			// Parented after spawning at the anchor's pose, then given unit scale relative to the
			// anchor.
			visualObject.transform.parent = anchor;
			visualObject.transform.localScale = Vector3.one;

			if (hub) {
				// Only direct children are checked: a child named image is hidden and one named
				// hub image is shown.
				for (int i = 0; i < visualObject.transform.childCount; ++i) {
					Transform child = visualObject.transform.GetChild(i);
					if (child.name == "image") {
						child.gameObject.SetActive(!hub);
					}
					else if (child.name == "hub image") {
						child.gameObject.SetActive(hub);
					}
				}
			}
		}
	}
}
