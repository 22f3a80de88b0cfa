/*
 * A world-space button that shows wave progress and which vehicle type comes next. The static CMap
 * events drive the next-wave icon, the tooltip contents and the one-time "new vehicle" marker.
 * Update refreshes the wave counters and closes the tooltip on other input. It also disables the
 * button once the map is won or lost. A ShowTooltip command opens the vehicle tooltip.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using InControl;
using Holoville.HOTween;

/// <summary>
/// Pairs an entity proto name with the icon object shown when that proto is the next wave's
/// vehicle.
/// </summary>
[System.Serializable]
public class WaveIconInfo
{
	public string ProtoName;
	public GameObject NextWaveIconObject;
}

public class UIWaveDisplay : UIWorldButton
{
	public GameObject NextWaveDisplayObject;
	public TextMeshPro NextWaveLabel;
	public Transform WaveIconContainer;
	public TextMeshPro CurrentWaveTextIndicator;
	public TextMeshPro MaxWavesTextIndicator;
	public WaveIconInfo[] WaveIconInfos;
	public UIProtoVehicleDetails VehicleTooltip;
	public GameObject HoveredObject;
	public GameObject NewlySeenVehicleObject;

	/// <summary>
	/// Vehicles already flagged as new, so the marker appears only the first time each one comes
	/// up.
	/// </summary>
	private List<CEntityProto> mSeenEntityProtos = new List<CEntityProto>();
	private int mPreviousCurrentWave = -1;
	private int mPreviousTotalWaves = -1;

	private Texture mWaveIconTexture;
	private bool mHidTooltipThisUpdate = false;

	protected override void Awake()
	{
		// The handlers are static events, so they are removed in OnDestroy. Otherwise the event
		// would keep calling into a destroyed component.
		CMap.NextWaveProtoChangedHandler += OnNextChanged;
		CMap.WaveStartedHandler += OnWaveStarted;

		base.Awake();
	}

	protected override void OnDestroy()
	{
		CMap.NextWaveProtoChangedHandler -= OnNextChanged;
		CMap.WaveStartedHandler -= OnWaveStarted;

		base.OnDestroy();
	}

	void OnNextChanged(string protoName)
	{
		for (var ndx = 0; ndx < WaveIconInfos.Length; ++ndx)
		{
			// Exactly the icons whose name matches are shown, and every other icon is hidden. The
			// container pops in from 0.3 scale with an elastic ease when a match is found.
			if (WaveIconInfos[ndx].ProtoName.CompareTo(protoName) == 0)
			{
				NextWaveLabel.text = "Next:";
				WaveIconInfos[ndx].NextWaveIconObject.SetActive(true);
				HOTween.From(WaveIconContainer, 0.6f, new TweenParms()
				             .Prop("localScale", new Vector3(0.3f, 0.3f, 0.3f)).Ease(EaseType.EaseOutElastic));
			}
			else
			{
				WaveIconInfos[ndx].NextWaveIconObject.SetActive(false);
			}
		}

		CEntityProto mostRecentWaveEntityProto = CGame.GameDB.GetProto<CEntityProto>(protoName);
		VehicleTooltip.PopulateInfo(mostRecentWaveEntityProto, false);
		bool alreadySeen = mSeenEntityProtos.Contains(mostRecentWaveEntityProto);
		bool newlySpawned = CGame.Instance.CurrentMap.Proto.NewVehicleProtos.Contains(protoName);
		// The marker appears only for vehicles the map's proto lists as new, and only the first
		// time each one is announced.
		bool showNewlySeen = newlySpawned && !alreadySeen;
		NewlySeenVehicleObject.SetActive(showNewlySeen);
		if (showNewlySeen)
		{
			mSeenEntityProtos.Add(mostRecentWaveEntityProto);
		}
	}

	void OnWaveStarted()
	{
		// The same label reads "Next:" before a wave starts and "Current:" once it is running.
		NextWaveLabel.text = "Current:";
	}

	protected override void Update()
	{
		mHidTooltipThisUpdate = false;

		base.Update();

		if (CGame.Instance.CurrentMap == null)
		{
			return;
		}

		int currentWave = CGame.Instance.CurrentMap.GetCurrentWave();
		int totalWaves = CGame.Instance.CurrentMap.NumTotalWaves();

		// Both counters start at -1, so the text is written on the first frame that has a map.
		if (currentWave != mPreviousCurrentWave)
		{
			CurrentWaveTextIndicator.text = currentWave.ToString();
			mPreviousCurrentWave = currentWave;
		}

		if (totalWaves != mPreviousTotalWaves)
		{
			MaxWavesTextIndicator.text = totalWaves.ToString();
			mPreviousTotalWaves = totalWaves;
		}
		
		// Once the map is won or lost, the next-wave display and its selectability are turned off.
		bool showTooltipButton = CGame.Instance.CurrentMap.State != eMapState.Lost
				&& CGame.Instance.CurrentMap.State != eMapState.Won;
		NextWaveDisplayObject.SetActive(showTooltipButton);

		// cancel the tooltip if we pressed on another button
		InputDevice device = InputManager.ActiveDevice;
		if (IsTooltipVisible())
		{
			if (device.AnyButton.WasPressed || device.LeftBumper.WasPressed || device.RightBumper.WasPressed)
			{
				ShowTooltip(false);
				mHidTooltipThisUpdate = true;
			}
		}

		// The hover highlight is suppressed while the tooltip is open.
		HoveredObject.SetActive(mHovered && !IsTooltipVisible());
		mSelectable.CanSelect = showTooltipButton;
		if (NewlySeenVehicleObject.activeSelf && !showTooltipButton)
		{
			NewlySeenVehicleObject.SetActive(false);
		}
	}

	protected override bool OnSelectableActivated(Selectable selectable, string command)
	{
		if (string.Compare(command, "ShowTooltip") == 0)
		{
			// A press that closed the tooltip earlier in this frame's Update doesn't reopen it.
			if (!IsTooltipVisible() && !mHidTooltipThisUpdate)
			{
				ShowTooltip(true);
			}
			return true;
		}

		return base.OnSelectableActivated(selectable, command);
	}

	private void ShowTooltip(bool show)
	{
		VehicleTooltip.gameObject.SetActive(show);
	}

	private bool IsTooltipVisible()
	{
		return VehicleTooltip.gameObject.activeSelf;
	}
}
