/*
 * Runs a hub scene in which a planet is rotated so that the chosen map item, or the main menu
 * view, faces the viewer. Start gathers every HubMapSelect in the scene, loads their preview
 * prefabs one at a time in a coroutine, and picks a first selection from player progression.
 * mCurrentlySelectedMapID holds the selection, with -1 meaning the main menu. Both
 * SelectMapInternal and SelectMainMenu save the map being left into mLastSelectedMapID. Stick and
 * bumper input step the selection one ID at a time, gated by mCanChangeSelection.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using Debug = UnityEngine.Debug;
using Holoville.HOTween;

using InControl;

public class HubController : MonoBehaviour {
	//sounds
	public string MapEnterSuccessSound;
	/// <summary>
	/// Played by HubMapSelect when a locked map is launched; an empty value skips the sound, and
	/// the same holds for MapEnterSuccessSound.
	/// </summary>
	public string MapEnterLockedSound;

	//planet stuff
	public Transform PlanetTransform;
	/// <summary>
	/// The planet is turned to the inverse of this transform's rotation when the main menu is
	/// selected.
	/// </summary>
	public Transform MainMenuViewTransform;
	/// <summary>
	/// Length of the planet rotation tween, in seconds.
	/// </summary>
	public float PlanetRotateDuration = 0.35f;

	//cache of map select components
	private int mCurrentlySelectedMapID = -1;
	/// <summary>
	/// Restored by AutoSelectMapItem on calls after the first; stays -1 until a map has been left.
	/// </summary>
	private int mLastSelectedMapID = -1;
	private List<HubMapSelect> mMapSelectItems = new List<HubMapSelect>();
	/// <summary>
	/// Cleared after each step so a held stick moves only one item; set again when the stick
	/// returns near centre or the planet reaches its target.
	/// </summary>
	private bool mCanChangeSelection = true;
	/// <summary>
	/// End rotation of the current tween, which ProcessMapItemInput checks to tell when the
	/// rotation has finished.
	/// </summary>
	private Quaternion mTargetPlanetRotation;

	public static HubController Instance { get; protected set; }
	public UIHub MainHubUI { get; protected set; }

	#region Unity methods


	/// <summary>
	/// Assigned in Awake so HubMapSelect components can reach the controller from their own Start
	/// and input handlers.
	/// </summary>
	void Awake() {
		Instance = this;
	}

	/// <summary>
	/// Returns true when the press was used to leave a map for the main menu, and false when the
	/// main menu was already showing.
	/// </summary>
	bool OnBackPressed() {
		if( mCurrentlySelectedMapID >= 0 ) {
			SelectMainMenu(true);
			return true;
		}
		return false;
	}

	void OnDestroy() {
		Instance = null;
	}


	/// <summary>
	/// The item list must be filled before the preview coroutine and AutoSelectMapItem run, because
	/// both read it.
	/// </summary>
	void Start() {
		//get all map selection items
		mMapSelectItems.AddRange( FindObjectsOfType<HubMapSelect>() );

		//load map previews
		StartCoroutine(LoadMapPreviewsSequence());

		// Found by searching the scene; the selection calls below reach the UI through
		// UIHub.Instance instead.
		MainHubUI = FindObjectOfType<UIHub>();

		//auto select
		AutoSelectMapItem(true);
	}

	void Update() {
		// The app button takes priority and skips all other input for that frame.
		if( GvrController.AppButtonUp ) {
			OnBackPressed();
			return;
		}
		if(mCurrentlySelectedMapID >= 0) {
			ProcessMapItemInput();
		} else {
			ProcessMainMenuInput();
		}
	}

	/// <summary>
	/// Keeps one async load in flight and polls it each frame, moving to the next item only once
	/// isDone. Prefab names use ID+1, so item ID 0 loads "hub preview map 1". A load with no asset
	/// passes null, which SetupPreviewItem ignores.
	/// </summary>
	IEnumerator LoadMapPreviewsSequence() {
		yield return new WaitForSeconds(0.25f);

		ResourceRequest currentlyLoadingMapPreviewRequest = null;
		int currentLoadingMapPreviewIndex = 0;
		while (currentLoadingMapPreviewIndex < mMapSelectItems.Count) {
			if (currentlyLoadingMapPreviewRequest == null) {
				//start a new load request
				string prefabName = string.Format("Prefabs/Hub/hub preview map {0}", (mMapSelectItems[currentLoadingMapPreviewIndex].ID+1));
				currentlyLoadingMapPreviewRequest = Resources.LoadAsync(prefabName);
			}

			//if done...
			if (currentlyLoadingMapPreviewRequest.isDone) {
				//instatiate the prefab in the anchor of the current map select item
				mMapSelectItems[currentLoadingMapPreviewIndex].SetupPreviewItem(currentlyLoadingMapPreviewRequest.asset);

				//move on to the next
				currentLoadingMapPreviewIndex++;
				currentlyLoadingMapPreviewRequest = null;
			}

			// Yields every frame so polling never blocks the main thread.
			yield return null;
		}

		yield break;
	}

	void ProcessMapItemInput() {
		if( Mathf.Abs( InputManager.ActiveDevice.LeftStickX ) < 0.1f ) {
			mCanChangeSelection = true;
		}
		// A rotation within 1 degree of its target re-enables stepping, so a held stick moves on
		// again once each rotation ends.
		if( Quaternion.Angle( PlanetTransform.rotation, mTargetPlanetRotation ) < 1.0f ) {
			mCanChangeSelection = true;
		}
		if( mCanChangeSelection ) {
			if( InputManager.ActiveDevice.LeftStickX < -0.1f || InputManager.ActiveDevice.LeftBumper.WasPressed ) {
				// The flag is cleared even when SelectMapItem rejects the ID; if the planet is
				// already at its target, it is set again on the next frame.
				SelectMapItem( mCurrentlySelectedMapID - 1 );
				mCanChangeSelection = false;
			}
		}
		if( mCanChangeSelection ) {
			if( InputManager.ActiveDevice.LeftStickX > 0.1f || InputManager.ActiveDevice.RightBumper.WasPressed ) {
				SelectMapItem( mCurrentlySelectedMapID + 1 );
				mCanChangeSelection = false;
			}
		}
		// Releasing Action2 returns to the main menu with an animated rotation.
		if( InputManager.ActiveDevice.Action2.WasReleased ) {
			SelectMainMenu(true);
		}
	}
	void ProcessMainMenuInput() {
	}
	#endregion

	#region public methods

	/// <summary>
	/// Goes straight to the main menu, without animation, on the first hub entry of a session or
	/// when the game is won but the win panel is unseen. Otherwise the initial call targets the
	/// highest unlocked map, or the last played map once that map's unlock reveal has been seen.
	/// Later calls reuse the last selected map. The initial pick snaps the planet through
	/// SelectMapInternal, skipping the change gate and unlock limit.
	/// </summary>
	public void AutoSelectMapItem(bool initial = false) {
		bool autoSelect = initial && !GameHook.Instance.HubEnteredThisSession;
		CProgressionElement progress = CGame.Instance.Player.ProgressionElement;

		if (progress != null && progress.WonTheGame() && !progress.SawGameWinPanel) {
			autoSelect = true;
		}

		//if we havent auto selected this session, go to the main page
		if (autoSelect ) {
			GameHook.Instance.HubEnteredThisSession = true;
			SelectMainMenu(false);
			return;
		}

		// Later calls fall back to ID 0: with no last map and no matching item, map 0 is selected.
		// The initial call falls back to the main menu.
		int autoSelectID = initial ? -1 : 0;
		if (!initial && mLastSelectedMapID >= 0) {
			autoSelectID = mLastSelectedMapID;
		} else {
			string selectedMapName = progress.GetHighestUnlockedMapName();
			HubMapSelect selectedMap = mMapSelectItems.Find(item => item.TargetMapProtoName == selectedMapName);

			if (selectedMap != null) {
				CMapProgress selectedMapProgress = progress.GetMapProgress(selectedMap.TargetMapProtoName);
				if (selectedMapProgress != null) {
					if (selectedMapProgress.SawUnlockMapHubVisuals) {
						string lastSelectedMapName = CGame.Instance.LastPlayedMapName;
						HubMapSelect lastSelectedMap = mMapSelectItems.Find(item => item.TargetMapProtoName == lastSelectedMapName);
						if (lastSelectedMap != null) {
							selectedMap = lastSelectedMap;
						}
					}
				}
			}

			if (selectedMap != null) {
				autoSelectID = selectedMap.ID;
			}
		}

		if (autoSelectID >= 0) {
			if (initial) {
				//force default selection at start
				SelectMapInternal(autoSelectID, true);
			} else {
				SelectMapItem(autoSelectID);
			}

		} else {
			// The main menu is animated on later calls and snapped on the initial one.
			SelectMainMenu(!initial);
		}

	}

	/// <summary>
	/// Linear search that returns null when no item has the ID.
	/// </summary>
	public HubMapSelect GetMapItem(int mapID) {
		foreach( HubMapSelect select in mMapSelectItems ) {
			if( select.ID == mapID ) {
				return select;
			}
		}
		return null;
	}

	public bool IsMapItemSelected(HubMapSelect item) {
		return item.ID == mCurrentlySelectedMapID;
	}

	/// <summary>
	/// Skips items that are already selected, so no rotation or sound is replayed.
	/// </summary>
	public void SelectMapItem(HubMapSelect item) {
		if( IsMapItemSelected(item) ) {
			return;
		}
		SelectMapItem( item.ID );
	}

	/// <summary>
	/// Rejects the step while a change is blocked, when no item has the ID, or when the ID lies
	/// past the unlock limit.
	/// </summary>
	public void SelectMapItem(int mapID) {
		if( !mCanChangeSelection ) {
			return;
		}
		if( GetMapItem( mapID ) == null ) {
			return;
		}
		if( mapID > GetMaxSelectableMapID() ) {
			return;
		}
		ChangeSelectedMapSequence( mapID );
	}

	/// <summary>
	/// SelectMapInternal must run first, so that the lookup reads the new ID.
	/// </summary>
	void ChangeSelectedMapSequence(int newMapID) {
		SelectMapInternal( newMapID );
		HubMapSelect item = GetMapItem( mCurrentlySelectedMapID );
		RotatePlanetAnimated(item.ViewTransform);
	}

	/// <summary>
	/// Returns one less than the lowest locked map's ID. With locked IDs 3 and 5 the result is 2.
	/// With every map unlocked it stays at 1000000.
	/// </summary>
	int GetMaxSelectableMapID() {
		int max = 1000000;
		CProgressionElement progress = CGame.Instance.Player.ProgressionElement;
		for( int i = 0; i < mMapSelectItems.Count; ++i ) {
			if( !progress.IsMapUnlocked( mMapSelectItems[i].TargetMapProtoName ) ) {
				max = Mathf.Min( max, mMapSelectItems[i].ID - 1 );
			}
		}
		return max;
	}

	/// <summary>
	/// Makes only the chosen item and its neighbours selectable, capped by the unlock limit. For
	/// mapID 2 with a limit of 2, items 1 and 2 qualify. Every item is told whether it is now the
	/// selected one.
	/// </summary>
	void SelectMapInternal(int mapID, bool setPlanetRotation = false) {
		for( int i = 0; i < mMapSelectItems.Count; ++i ) {
			HubMapSelect item = mMapSelectItems[i];
			item.SetCanSelect(item.ID >= mapID - 1 && item.ID <= Mathf.Min(mapID + 1, GetMaxSelectableMapID()));
			item.OnSelectionChanged( mapID == item.ID );

			if( item.ID == mapID && setPlanetRotation) {
				// The identity reset matters only when ViewTransform moves with the planet,
				// because its rotation is then read while the planet is unrotated.
				PlanetTransform.rotation = Quaternion.identity;
				PlanetTransform.rotation = Quaternion.Inverse( item.ViewTransform.rotation );
			}
		}
		if( mCurrentlySelectedMapID >= 0 ) {
			mLastSelectedMapID = mCurrentlySelectedMapID;
		}

		mCurrentlySelectedMapID = mapID;
		// Tells the hub UI that a map, not the main menu, is now active.
		UIHub.Instance.OnMainMenuSelected(false);
	}

	/// <summary>
	/// Snaps when not animated; in both cases the map being left is kept for later reselection.
	/// </summary>
	public void SelectMainMenu(bool animated = false) {
		if (animated) {
			RotatePlanetAnimated(MainMenuViewTransform);
		} else {
			PlanetTransform.rotation = Quaternion.identity;
			PlanetTransform.rotation = Quaternion.Inverse( MainMenuViewTransform.rotation );
		}

		if( mCurrentlySelectedMapID >= 0 ) {
			mLastSelectedMapID = mCurrentlySelectedMapID;
		}
		mCurrentlySelectedMapID = -1;
		UIHub.Instance.OnMainMenuSelected( true );
	}
	/// <summary>
	/// Reads the target rotation while the planet is at identity, then restores the old rotation so
	/// the tween starts from where the planet was. Any running planet tween is killed first so that
	/// two tweens do not fight.
	/// </summary>
	void RotatePlanetAnimated( Transform targetTransform ) {
		DarkTonic.MasterAudio.MasterAudio.PlaySound("UI hub map item select");

		//save current planet rotation
		Quaternion previousRotation = PlanetTransform.rotation;

		//calculate the rotation required to place targettransform at 0,0,0
		PlanetTransform.rotation = Quaternion.identity;
		mTargetPlanetRotation = Quaternion.Inverse( targetTransform.rotation );

		//restore the previous planetrotation
		PlanetTransform.rotation = previousRotation;

		//tween planet rotation
		HOTween.Kill( PlanetTransform );
		// Tweens to mTargetPlanetRotation over PlanetRotateDuration with an ease-out quint curve.
		HOTween.To( PlanetTransform, PlanetRotateDuration, new TweenParms().Prop( "rotation", mTargetPlanetRotation ).Ease( EaseType.EaseOutQuint ) );
	}

	#endregion
}
