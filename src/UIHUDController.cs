/*
 * Runs the in-map HUD as a single instance. PopulateUI lays out one select button per tower proto
 * and sets the map name. It can also spawn an intro prefab that hides chosen HUD objects until its
 * continue button or Start is pressed. Tower selection is tracked as an index into the button
 * list. Medal, won, lost and endless score visuals are spawned at map end, some after
 * EndMapSequenceDelay through coroutines. MapCleanup stops those coroutines and destroys what was
 * spawned. Each Update also mirrors the fast-forward flag into a PlayMaker global.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Holoville.HOTween;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using DarkTonic.MasterAudio;

/// <summary>
/// ui controller for in-map HUD - it is pretty gross right now,
/// visualcontroller is probably the better example of an ok or good
/// controller in the game ;)
/// </summary>
public class UIHUDController : MonoBehaviour
{
	public GameObject TowerButtonPrefab;
	public Transform TowerButtonCenterAnchor;
    public TMPro.TextMeshPro VRPowerHelpText;
    public TMPro.TextMeshPro MapNameText;

	[Range(0, 50)]
	public float TowerButtonSpacing = 5;

	public GameObject[] MapEndHideObjects;
	public GameObject[] MapIntroHideObjects;
	public GameObject IntroContinueButton;
	public float EndMapSequenceDelay = 1;

	List<UITowerSelectButton> mTowerButtons = new List<UITowerSelectButton>();
	FsmBool mCachedFsmBoolFastForwarding;
	GameObject mSpawnedMedalObject;
	GameObject mSpawnedEndlessScoreObject;

	bool mShowingIntro;
	UIMapIntro mMapIntroComponent;
	Selectable mIntroContinueSelectable;

	GameObject mLevelEndGO;

	public static UIHUDController Instance { get; protected set; }

	public int SelectedTowerIndex { get; protected set; }

	void Awake()
	{
		if (Instance != null)
		{
			// A second instance destroys itself at once, so the first one stays as Instance.
			DestroyImmediate (gameObject);
			return;
		}

		Instance = this;
	}

	private bool OnBackPressed()
	{
        //return true to consume, false to pass along input requested for popping
		return true;
	}


	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	void Start()
	{
		// Looked up once here; Update writes to it every frame, so this lookup has to run first.
		mCachedFsmBoolFastForwarding = FsmVariables.GlobalVariables.FindFsmBool ("gFastForwardEnabled");
	}

	void Update()
	{
		// A released app button goes to OnBackPressed, which consumes it, and the rest of this
		// frame's HUD update is skipped.
		if (GvrController.AppButtonUp)
		{
			OnBackPressed ();
			return;
		}

		mCachedFsmBoolFastForwarding.Value = SimTime.fastForward;

		// The activeSelf check makes the button appear and the handler subscribe only once, on the
		// first frame the intro reports completion.
		if (mShowingIntro && !IntroContinueButton.activeSelf && mMapIntroComponent.IsCompleted())
		{
			IntroContinueButton.SetActive (true);
			mIntroContinueSelectable = IntroContinueButton.GetComponentInChildren<Selectable> ();
			mIntroContinueSelectable.SelectableActivatedHandler += OnIntroContinuePressed;
		}
	}
		

	public void MapCleanup()
	{
		// Stopping coroutines first keeps a pending medal or won sequence from spawning after
		// cleanup.
		StopAllCoroutines ();

		if (mSpawnedMedalObject != null)
		{
			DestroyImmediate (mSpawnedMedalObject);
			mSpawnedMedalObject = null;
		}

		if (mSpawnedEndlessScoreObject != null)
		{
			DestroyImmediate (mSpawnedEndlessScoreObject);
			mSpawnedEndlessScoreObject = null;
		}

		if (mLevelEndGO != null)
		{
			DestroyImmediate (mLevelEndGO);
			mLevelEndGO = null;
		}
	}

	public void PopulateUI(List<CUnitProto> towerProtos, CMap mapInstance, bool showIntro)
	{
		// Destroy is deferred to the end of the frame, so old buttons linger briefly but leave the
		// list right away.
		mTowerButtons.ForEach (button => Destroy(button.gameObject));
		mTowerButtons.Clear ();

		int count = towerProtos.Count;

		for (int i = 0; i < count; i++)
		{
			GameObject buttonObject = GameObject.Instantiate(TowerButtonPrefab);

			buttonObject.transform.parent = TowerButtonCenterAnchor;
			// Centers the row on the anchor: 3 towers with spacing 5 sit at -5, 0 and 5.
			buttonObject.transform.localPosition = new Vector3((i - 0.5f * (count - 1)) * TowerButtonSpacing, 0, 0);

			UITowerSelectButton select = buttonObject.GetComponent<UITowerSelectButton>();
			select.SetTowerProto(towerProtos[i]);

			mTowerButtons.Add(select);
		}

		// Set directly so that repopulating does not play the select sound.
		SelectedTowerIndex = 0;

		//update hud for map name
		string mapDisplayName = mapInstance.Proto.GetDisplayName ();
		bool endless = mapInstance.Endless;

		if (endless)
		{
			MapNameText.text = mapDisplayName + " Endless";
		}
		else
		{
			MapNameText.text = mapDisplayName;
		}

		if (showIntro)
		{
			SetupIntro (mapInstance.GetIntroPrefabName ());
		}
	}

	void SetupIntro (string prefabName)
	{
		if (!string.IsNullOrEmpty (prefabName))
		{
			mShowingIntro = true;
			GameObject introObject = GameObject.Instantiate(Resources.Load(prefabName)) as GameObject;
			mMapIntroComponent = introObject.GetComponent<UIMapIntro>();
		}
		else
		{
			mShowingIntro = false;
		}

		for (int i = 0; i < MapIntroHideObjects.Length; i++)
		{
			// With an intro, these objects stay hidden until OnIntroContinuePressed reactivates
			// them; an empty prefab name leaves them visible and hides the continue button.
			MapIntroHideObjects [i].SetActive (!mShowingIntro);
		}

		if (!mShowingIntro)
		{
			IntroContinueButton.SetActive (false);
		}
	}

	bool OnIntroContinuePressed(Selectable selectable, string command)
	{
		if (mIntroContinueSelectable != null)
		{
			// Unsubscribing lets the handler be attached again for a later intro. The method reads
			// the cached selectable, not its parameter, so OnStartPressed can pass null.
			mIntroContinueSelectable.SelectableActivatedHandler -= OnIntroContinuePressed;
		}

		for (int i = 0; i < MapIntroHideObjects.Length; i++)
		{
			MapIntroHideObjects [i].SetActive (true);
		}

		IntroContinueButton.SetActive (false);
		Destroy (mMapIntroComponent.gameObject);
		mMapIntroComponent = null;
		mShowingIntro = false;

		return true;
	}

	public void SetVRPower(CAbilityProto abilityProto)
	{
		if (abilityProto != null && 
			abilityProto is CAbilityVRPowerProto)
		{
            VRPowerHelpText.text = abilityProto.GetDisplayName().ToUpper();
		}

		//spawn a visual for a selected HMD power who has one
		if (abilityProto != null && abilityProto is CAbilityVRPowerProto)
		{
			CAbilityVRPowerProto proto = abilityProto as CAbilityVRPowerProto;
			if (!string.IsNullOrEmpty (proto.HUDPrefab))
			{
				Transform parent = CameraManager.Instance.GetCameraTransform (eCameraType.Primary);
				// Spawned at the primary camera's pose and then parented to it, so it follows the
				// camera.
				GameObject hmdGO = GameObject.Instantiate (CResourceCache.Load (proto.HUDPrefab), parent.position, parent.rotation) as GameObject;

				hmdGO.transform.parent = parent;
			}
		}
	}

	public void CycleTowerType(bool right)
	{
		// Adding the count before the modulo keeps the result non-negative: with 4 buttons, moving
		// left from 0 gives (-1 + 4) % 4 = 3.
		int newIndex = ((right ? SelectedTowerIndex + 1 : SelectedTowerIndex - 1) + mTowerButtons.Count) % mTowerButtons.Count;
		SelectTowerIndex (newIndex);
	}

	public void SelectTowerIndex(int index)
	{
		if (index < 0 || index >= mTowerButtons.Count)
		{
			CLog.Error ("invalid tower index");
			return;
		}

		// Re-selecting the current tower is ignored, so the sound plays only on a real change.
		if (index == SelectedTowerIndex)
		{
			return;
		}

		SelectedTowerIndex = index;
		
		//this does not work in clips
		MasterAudio.PlaySound3DAndForget ("UI tower select", null);
	}

	public void SelectTowerProto(CEntityProto proto)
	{
		UITowerSelectButton button = mTowerButtons.Find (item => item.TowerProto == proto);
		// A proto without a button yields index -1, which SelectTowerIndex rejects with an error
		// log.
		SelectTowerIndex (mTowerButtons.FindIndex (item => item == button));
	}

	public CEntityProto GetSelectedTowerProto()
	{
		return mTowerButtons [SelectedTowerIndex].TowerProto;
	}

	public void OnMedalAwarded(eMedal medal, bool newlyAwarded)
	{
		if (mSpawnedMedalObject != null)
		{
			// A medal still on screen is removed before a new sequence starts.
			DestroyImmediate (mSpawnedMedalObject);
		}

		StartCoroutine (SpawnMedalSequence(medal, newlyAwarded));
	}

	IEnumerator SpawnMedalSequence(eMedal medal, bool newlyAwarded)
	{
		yield return new WaitForSeconds (EndMapSequenceDelay);

		mSpawnedMedalObject = GameObject.Instantiate (GameHook.Instance.IngameMedalAwardPrefab);

		if (mSpawnedMedalObject != null)
		{
			UIIngameMedalAward awardComponent = mSpawnedMedalObject.GetComponent<UIIngameMedalAward> ();

			if (awardComponent != null)
			{
				awardComponent.SetMedal (medal, newlyAwarded);
			}
		}
	}

	public void OnEndlessCompleted(int score, bool newRecord)
	{
		if (mSpawnedEndlessScoreObject != null)
		{
			DestroyImmediate (mSpawnedEndlessScoreObject);
		}

		mSpawnedEndlessScoreObject = GameObject.Instantiate(CResourceCache.Load("Prefabs/FX/FX completed endless map")) as GameObject;

		if (mSpawnedEndlessScoreObject != null)
		{
			UICompletedEndlessMap display = mSpawnedEndlessScoreObject.GetComponent<UICompletedEndlessMap> ();

			if (display != null)
			{
				display.OnScoreShown (score, newRecord);
			}
		}
	}

	public bool OnStartPressed()
	{
		if (mShowingIntro)
		{
			OnIntroContinuePressed (null, string.Empty);
			return true;
		}
		else
		{
			return false;
		}
	}

	public void ShowMapWonSequence()
	{
		StartCoroutine (MapWonSequence());
	}

	IEnumerator MapWonSequence()
	{
		// The playlist fades to silence over 0.5 seconds while the delay runs.
		MasterAudio.FadePlaylistToVolume (0, 0.5f);

		yield return new WaitForSeconds (EndMapSequenceDelay);

		mLevelEndGO = GameObject.Instantiate (CResourceCache.Load ("Prefabs/FX/FX won map")) as GameObject;
	}

	public void ShowMapLostSequence()
	{
		//dont spawn for endless... ending doesnt matter on endless
		if (CGame.Instance.CurrentMap == null || !CGame.Instance.CurrentMap.Endless)
		{
			mLevelEndGO = GameObject.Instantiate (CResourceCache.Load ("Prefabs/FX/FX lost map")) as GameObject;
		}
	}
}
