/*
 * Represents one selectable map on the hub planet. Awake wires the callbacks of its two
 * Selectables and hides its UI at once. Start applies saved medal and lock visuals and the map's
 * display name. As the selection moves, HubController calls SetCanSelect and OnSelectionChanged,
 * which scale the preview and UI in or out with HOTween. Selectable commands launch the map, step
 * through HubController, or toggle endless mode. Medal and unlock reveals play once, then set
 * their seen flags in CMapProgress and save the profile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using Holoville.HOTween;

public class HubMapSelect : MonoBehaviour
{
	//the map protoname this item will select
	public string TargetMapProtoName;
	/// <summary>
	/// Scaled in by ShowUI and out by UIHideSequence, then deactivated.
	/// </summary>
	public GameObject UIRootObject;
	/// <summary>
	/// Hovering it swaps the preview base material, and its commands go to OnSelectableActivated.
	/// </summary>
	public Selectable MainSelectable;
	public TMPro.TextMeshPro MapDisplayNameComponent;
	public GameObject MedalObject;
	public Renderer MedalRenderer;
	/// <summary>
	/// Visible while the map is locked or its unlock reveal has not yet played; it is shaken during
	/// that reveal.
	/// </summary>
	public GameObject GlobeObject;
	/// <summary>
	/// HubController sets the planet to the inverse of this rotation to bring the item into view.
	/// </summary>
	public Transform ViewTransform;

	public GameObject EndlessRootObject;
	public GameObject EndlessEnabledVisualObject;
	public Selectable EndlessButtonSelectable;

	/// <summary>
	/// Parent of the instantiated preview; the anchor's scale is what gets tweened.
	/// </summary>
	public Transform MapPreviewAnchor;

	public Renderer PreviewBaseRenderer;
	public Material PreviewBaseMaterialSelected;
	public Material PreviewBaseMaterialNotSelected;

	/// <summary>
	/// Written only by SetLocked; until then launches are refused as locked.
	/// </summary>
	protected bool mMapUnlocked = false;
	/// <summary>
	/// Set when a load starts; later launch requests return early while it is true.
	/// </summary>
	protected bool mIsLaunching = false;
	/// <summary>
	/// Switched by ToggleEndless and passed to the loader on launch.
	/// </summary>
	protected eMapMode mMapMode = eMapMode.Default;
	protected CMapProto mMapProto = null;
	/// <summary>
	/// Stays null until SetupPreviewItem receives an asset; the show and hide methods do nothing
	/// while it is null.
	/// </summary>
	protected GameObject mMapPreviewObject = null;
	/// <summary>
	/// Stopped whenever the preview is shown again, so a pending hide cannot deactivate a visible
	/// preview.
	/// </summary>
	private Coroutine mMapPreviewHideCoroutine = null;

	//cached UI coroutine so we can stop it when we need to hide the UI
	private Coroutine mUIHideCoroutine = null;

	//unique ID
	public int ID = -1;

	/// <summary>
	/// Both Selectables, so SetCanSelect can switch them together.
	/// </summary>
	protected List<Selectable> mSelectables = new List<Selectable>();


	public bool MapUnlocked {get{return mMapUnlocked;}}

	#region unity methods

	/// <summary>
	/// The list is filled before any SetCanSelect call can reach it, and the UI is hidden at once
	/// without animation.
	/// </summary>
	void Awake() {
		mSelectables.Add(EndlessButtonSelectable);
		mSelectables.Add(MainSelectable);

		EndlessButtonSelectable.SelectableActivatedHandler += OnSelectableActivated;

		MainSelectable.SelectableHoveredHandler += OnPreviewBaseSelectableHovered;
		MainSelectable.SelectableActivatedHandler += OnSelectableActivated;

		HideUI(false);
	}

	/// <summary>
	/// Applies only visuals that have already been seen; unseen reveals wait until
	/// OnSelectionChanged.
	/// </summary>
	void Start() {
		CProgressionElement progression = CGame.Instance.Player.ProgressionElement;
		if (progression != null) {
			CMapProgress mapProgress = progression.GetMapProgress(TargetMapProtoName);
			//if map skins have been seen try and set em
			if (mapProgress.SawMedalHubVisuals) {
				SetMedal(mapProgress);
			}
			if (mapProgress.SawUnlockMapHubVisuals) {
				SetLocked(mapProgress);
			}
			//show the endless button if the map has been completed
			EndlessRootObject.SetActive(mapProgress.Medal != eMedal.None);

			//start on default mode
			EndlessEnabledVisualObject.SetActive(false);

		}
		mMapProto = CGame.GameDB.GetProto<CMapProto>(TargetMapProtoName);
		MapDisplayNameComponent.text = mMapProto.GetDisplayName();
	}


	/// <summary>
	/// A pending hide is stopped first, otherwise it would deactivate the root after this tween.
	/// Scale then grows from zero to one over 0.25 s.
	/// </summary>
	void ShowUI() {
		CUnityExtensions.SafeStopCoroutine(this, mUIHideCoroutine);

		UIRootObject.SetActive(true);
		UIRootObject.transform.localScale = Vector3.zero;

		HOTween.Kill(UIRootObject.transform);
		HOTween.To(UIRootObject.transform, 0.25f, "localScale", Vector3.one, false, EaseType.EaseOutCubic, 0f);

	}

	void HideUI(bool animated = true) {

		if (animated) {
			//delay a couple of frames so we dont get flashing when reselecting (when the same map is auto selected by two editorsceneselect components)
			CUnityExtensions.SafeStopCoroutine(this, mUIHideCoroutine);
			mUIHideCoroutine = StartCoroutine(UIHideSequence());
		} else {
			UIRootObject.SetActive(false);
		}

	}

	/// <summary>
	/// Deactivates the root only after the 0.25 s shrink has finished.
	/// </summary>
	IEnumerator UIHideSequence() {
		HOTween.Kill(UIRootObject.transform);
		HOTween.To(UIRootObject.transform, 0.25f, "localScale", Vector3.zero, false);

		yield return new WaitForSeconds(0.25f);

		UIRootObject.SetActive(false);

		yield break;
	}

	/// <summary>
	/// Grows the preview over 0.15 s with an overshoot ease, starting after a 0.25 s delay.
	/// </summary>
	void ShowPreviewObject() {
		if (mMapPreviewObject == null) {
			return;
		}


		CUnityExtensions.SafeStopCoroutine(this, mMapPreviewHideCoroutine);


		mMapPreviewObject.SetActive(true);
		MapPreviewAnchor.localScale = Vector3.zero;

		HOTween.Kill(MapPreviewAnchor);
		HOTween.To(MapPreviewAnchor, 0.15f, "localScale", Vector3.one, false, EaseType.EaseOutBack, 0.25f);
	}

	void HidePreviewObject(bool animated = true) {
		if (mMapPreviewObject == null) {
			return;
		}

		if (animated) {
			//delay a couple of frames so we dont get flashing when reselecting (when the same map is auto selected by two editorsceneselect components)
			CUnityExtensions.SafeStopCoroutine(this, mMapPreviewHideCoroutine);
			mMapPreviewHideCoroutine = StartCoroutine(PreviewObjectHideSequence());
		} else {
			mMapPreviewObject.SetActive(false);

		}

	}

	/// <summary>
	/// Deactivates the preview after its 0.25 s shrink.
	/// </summary>
	IEnumerator PreviewObjectHideSequence() {
		HOTween.Kill(MapPreviewAnchor);
		HOTween.To(MapPreviewAnchor, 0.25f, "localScale", Vector3.zero, false);

		yield return new WaitForSeconds(0.25f);

		mMapPreviewObject.SetActive(false);

		yield break;
	}

	void OnDestroy() {
		EndlessButtonSelectable.SelectableActivatedHandler -= OnSelectableActivated;
		MainSelectable.SelectableHoveredHandler -= OnPreviewBaseSelectableHovered;
		MainSelectable.SelectableActivatedHandler -= OnSelectableActivated;
	}

	/// <summary>
	/// Returns true only for the four known command strings; any other command returns false.
	/// </summary>
	bool OnSelectableActivated( Selectable selectable, string command ) {
		if( command.CompareTo( "LaunchMap" ) == 0 ) {
			LaunchMapInternal(mMapMode);
			return true;
		}
		if( command.CompareTo( "SelectNextMap" ) == 0 ) {
			CycleMap();
			return true;
		}
		if( command.CompareTo( "SelectPreviousMap" ) == 0 ) {
			CycleMap( false );
			return true;
		}

		if( command.CompareTo( "ToggleEndless" ) == 0 ) {
			ToggleEndless();
			return true;
		}

		return false;
	}

	void OnPreviewBaseSelectableHovered( Selectable selectable, bool hovered ) {
		SetPreviewBaseMaterial( hovered );
	}
	#endregion

	#region public methods

	/// <summary>
	/// Goes through the same selection and lock checks as a Selectable activation.
	/// </summary>
	public void Launch(eMapMode mapMode) {
		LaunchMapInternal(mapMode);
	}
	#endregion

	#region private methods

	/// <summary>
	/// Out-of-range or locked neighbour IDs are rejected inside HubController.
	/// </summary>
	void CycleMap( bool next = true ) {
		HubController.Instance.SelectMapItem( ID + ( next ? 1 : -1 ) );
	}

	/// <summary>
	/// Activating an item that is not selected only selects it, so a second activation is needed to
	/// launch. A locked map plays the locked sound and stops there.
	/// </summary>
	void LaunchMapInternal(eMapMode mapMode) {
		//if map is not selected return
		if( !HubController.Instance.IsMapItemSelected( this ) ) {
			HubController.Instance.SelectMapItem( this );
			return;
		}
		if( mIsLaunching ) {
			return;
		}

		bool locked = !mMapUnlocked;

		if( locked ) {
			if( !string.IsNullOrEmpty( HubController.Instance.MapEnterLockedSound ) ) {
				MasterAudio.PlaySoundAndForget( HubController.Instance.MapEnterLockedSound );
			}
			return;
		}

		if( !string.IsNullOrEmpty( HubController.Instance.MapEnterSuccessSound ) ) {
			MasterAudio.PlaySoundAndForget( HubController.Instance.MapEnterSuccessSound );
		}

		// Set before loading starts so that repeated activations are ignored.
		mIsLaunching = true;
		//if all checks out, CALL HUB CONTROLLER DIRECT
		GameHook.Instance.StartLoadingMap( TargetMapProtoName, mapMode);
	}

	/// <summary>
	/// Switches between default and endless mode and adds " Endless" to the display name.
	/// </summary>
	void ToggleEndless() {
		//flip the flag
		mMapMode = (mMapMode == eMapMode.Default) ? eMapMode.Endless : eMapMode.Default;
		EndlessEnabledVisualObject.SetActive(mMapMode == eMapMode.Endless);

		if (mMapMode == eMapMode.Endless) {
			MapDisplayNameComponent.text = mMapProto.GetDisplayName() + " Endless";
		} else {
			MapDisplayNameComponent.text = mMapProto.GetDisplayName();
		}
	}

	/// <summary>
	/// Applies the material directly when the reveal has been seen or no medal exists. Otherwise it
	/// starts the reveal, marks it seen and saves the profile, so the reveal plays only once.
	/// </summary>
	void SetMedal(CMapProgress mapProgress) {
		eMedal medal = mapProgress.Medal;

		//check if we need to play new medal sequence
		if (mapProgress.SawMedalHubVisuals || medal == eMedal.None) {
			SetMedalMaterial(medal);

		} else {
			StartCoroutine(MedalUnlockedSequence(medal));
			mapProgress.SawMedalHubVisuals = true;
			CGame.Instance.SaveProfile();
		}

	}

	/// <summary>
	/// The effect is spawned under the medal and then unparented, so it stays at the medal's spot
	/// while the medal stays hidden. After 2 s the medal is shown with its material.
	/// </summary>
	IEnumerator MedalUnlockedSequence(eMedal medal) {
		MedalObject.SetActive(false);

		GameObject fxgo = CUtility.InstantiateAsChild(GameHook.Instance.HubMedalAwardPrefab,MedalObject.transform);
		fxgo.transform.parent = null;

		yield return new WaitForSeconds(2f);

		SetMedalMaterial(medal);
		yield break;
	}

	/// <summary>
	/// Any medal other than None activates the medal object; values outside the three named medals
	/// leave the material unchanged.
	/// </summary>
	void SetMedalMaterial(eMedal medal) {
		//when setting the medal, this will assume a earned medal as well, turn that on
		MedalObject.SetActive(medal != eMedal.None);

		switch( medal ) {
			case eMedal.None:
				break;
			case eMedal.Bronze:
				MedalRenderer.sharedMaterial = GameHook.Instance.BronzeMedalMat;
				break;
			case eMedal.Silver:
				MedalRenderer.sharedMaterial = GameHook.Instance.SilverMedalMat;
				break;
			case eMedal.Gold:
				MedalRenderer.sharedMaterial = GameHook.Instance.GoldMedalMat;
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Copies the unlock state into mMapUnlocked and hides the medal while the map is locked.
	/// </summary>
	void SetLocked(CMapProgress mapProgress) {
		//if the globe isnt set, or map progress hasnt been seen use this visual
		bool locked = !mapProgress.Unlocked;

		GlobeObject.SetActive(locked || !mapProgress.SawUnlockMapHubVisuals);
		if (locked) {
			MedalObject.SetActive(false);
		}

		mMapUnlocked = mapProgress.Unlocked;

		//only do the visual unlock sequence when the HUB is unlocked and we havent seen it yet
		if (!locked && !mapProgress.SawUnlockMapHubVisuals) {
			StartCoroutine(MapUnlockedSequence(mapProgress));

		}

	}

	/// <summary>
	/// The seen flag is saved after the end of the frame, and the globe is hidden one second later.
	/// </summary>
	IEnumerator MapUnlockedSequence(CMapProgress mapProgress) {
		//always create the explosion at the planet origin
		CUtility.InstantiateAsChild(GameHook.Instance.HubLevelUnlockPrefab,this.transform);

		//shake the lock
		StartCoroutine(CUtility.ShakeTransform(GlobeObject.transform, 1f, 0.2f,0.3f,0.1f, true));

		yield return new WaitForEndOfFrame();

		//set the visuals as seen
		mapProgress.SawUnlockMapHubVisuals = true;
		CGame.Instance.SaveProfile();

		yield return new WaitForSeconds(1f);

		GlobeObject.SetActive(false);


		yield break;
	}

	/// <summary>
	/// Sets CanSelect on both of the item's Selectables at once.
	/// </summary>
	public void SetCanSelect( bool canSelect ) {
		foreach( Selectable select in mSelectables ) {
			select.CanSelect = canSelect;
		}
	}

	/// <summary>
	/// On selection it reapplies medal and lock state from progression, which triggers any pending
	/// reveal.
	/// </summary>
	public void OnSelectionChanged( bool selected ) {
		if( selected ) {
			ShowPreviewObject();
			ShowUI();
			CProgressionElement progression = CGame.Instance.Player.ProgressionElement;
			if (progression != null) {
				CMapProgress mapProgress = progression.GetMapProgress(TargetMapProtoName);
				SetMedal(mapProgress);
				SetLocked(mapProgress);
			}

		} else {
			HidePreviewObject();
			HideUI();

		}
	}

	/// <summary>
	/// The material swap is skipped when no renderer is assigned.
	/// </summary>
	void SetPreviewBaseMaterial( bool hovered ) {
		if( PreviewBaseRenderer != null ) {
			PreviewBaseRenderer.sharedMaterial = hovered ? PreviewBaseMaterialSelected : PreviewBaseMaterialNotSelected;
		}
	}
	#endregion

	/// <summary>
	/// Called by HubController's preview loader. It instantiates the asset at the anchor's local
	/// origin and hides it without animation; a null asset leaves the item without a preview.
	/// </summary>
	internal void SetupPreviewItem( UnityEngine.Object asset ) {
		if( asset != null ) {
			mMapPreviewObject = Instantiate( asset ) as GameObject;
			mMapPreviewObject.transform.parent = MapPreviewAnchor;
			mMapPreviewObject.transform.localPosition = Vector3.zero;
			mMapPreviewObject.transform.localRotation = Quaternion.identity;
			HidePreviewObject( false );
		}
	}
}
