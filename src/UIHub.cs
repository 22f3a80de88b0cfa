/*
 * Drives the hub menu: a main panel and a set of info panels, of which ShowInfoUI keeps only the
 * chosen one visible. Opening a panel pushes the one before it onto a navigation stack, and a null
 * request pops it, so the back input, the panels' back button and menu commands all share one
 * history. HubSelectableActivated turns selectable command strings into panel changes or profile
 * actions. OnMainMenuSelected swaps the main panel for the back button and shows the won-game
 * panel once.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

public class UIHub : MonoBehaviour {
  public GameObject MainPanelObject;
  public GameObject BackToMainMenuObject;

  public UIHubControlInfo HubControlUI;
  public UIHubTowerInfo HubTowerUI;
  public UIHubVehicleInfo HubVehicleUI;
  public UIHubAbilityInfo HubAbilityUI;
  public UIHubAboutInfo HubAboutUI;
  public UIHubWonGameInfo HubWonGameUI;
  public UIHubInfo HubHelpPanel;
  public UIHubInfo HubMoreGamesPanel;

  public GameObject HelpButtonObject;
  public GameObject MoreGamesButtonObject;

  public GameObject LegacyProfilePanel;

	public Selectable BackToMainMenuSelectable;

  /// <summary>
  /// Set in Awake; the static members all read through it.
  /// </summary>
  private static UIHub mInstance;
  private UIHubInfo mCurrentlyActivePanel;
  /// <summary>
  /// Back history; a null entry stands for the main panel.
  /// </summary>
  private Stack<UIHubInfo> mPanelNavStack = new Stack<UIHubInfo>();

  public static UIHub Instance {
    get { return mInstance; }
  }

  public static UIHubInfo CurrentlyActivePanel {
    get { return mInstance.mCurrentlyActivePanel; }
  }

  private void Awake() {
    mInstance = this;

		//Started deactivated so that the selectable doesn't try to take a selection
		//before the hub is finished setting up.
		if (BackToMainMenuSelectable != null) {
			BackToMainMenuSelectable.CanSelect = false;
		}
  }

  private void Start() {
    // ShowInfoUI(null) turns the main panel on, so the legacy case hides it afterwards to show the
    // legacy profile choice instead.
    if (CGame.Instance.LegacyProfilePresent) {
      ShowInfoUI(null);
      MainPanelObject.SetActive(false);
      LegacyProfilePanel.SetActive(true);
    }
    else {
      ShowInfoUI(null);
    }
  }


  private void Update() {
    // Releasing the second action button steps back one panel.
    if (InControl.InputManager.ActiveDevice.Action2.WasReleased) {
      ShowInfoUI(null);
    }

		bool isDemo = false;
		if (isDemo) {
			HelpButtonObject.transform.localPosition = new Vector3(-2.5f, HelpButtonObject.transform.localPosition.y, HelpButtonObject.transform.localPosition.z);
			MoreGamesButtonObject.SetActive(true);
		}
		else {
			HelpButtonObject.transform.localPosition = new Vector3(0f, HelpButtonObject.transform.localPosition.y, HelpButtonObject.transform.localPosition.z);
			MoreGamesButtonObject.SetActive(false);
		}
  }

  /// <summary>
  /// A panel argument pushes the current panel and opens the new one. Null pops the previous entry,
  /// or shows the main panel when history is empty. Null with force clears all history. Example:
  /// main to Help pushes null, then opening Tower from Help pushes Help, and two backs give Help
  /// and then main.
  /// </summary>
  public static void ShowInfoUI(MonoBehaviour infoComponent, bool force = false) {
    if (infoComponent == null) {
      if (force) {
        mInstance.mPanelNavStack.Clear();
      }
      else if (mInstance.mPanelNavStack.Count > 0) {
        infoComponent = mInstance.mPanelNavStack.Pop();
      }
    }
    else {
      mInstance.mPanelNavStack.Push(mInstance.mCurrentlyActivePanel);
    }

    mInstance.mCurrentlyActivePanel = infoComponent as UIHubInfo;

    mInstance.MainPanelObject.SetActive(infoComponent == null);
    
    // Unassigned panels are skipped; each assigned one is shown only if it is the requested
    // component.
    if (mInstance.HubControlUI != null) {
      mInstance.HubControlUI.gameObject.SetActive(infoComponent == mInstance.HubControlUI);
    }

    if (mInstance.HubTowerUI != null) {
      mInstance.HubTowerUI.gameObject.SetActive(infoComponent == mInstance.HubTowerUI);
    }

    if (mInstance.HubVehicleUI != null) {
      mInstance.HubVehicleUI.gameObject.SetActive(infoComponent == mInstance.HubVehicleUI);
    }

    if (mInstance.HubAbilityUI != null) {
      mInstance.HubAbilityUI.gameObject.SetActive(infoComponent == mInstance.HubAbilityUI);
    }

    if (mInstance.HubAboutUI != null) {
      mInstance.HubAboutUI.gameObject.SetActive(infoComponent == mInstance.HubAboutUI);
    }

    if (mInstance.HubWonGameUI != null) {
      mInstance.HubWonGameUI.gameObject.SetActive(infoComponent == mInstance.HubWonGameUI);
    }

    if (mInstance.HubHelpPanel != null) {
      mInstance.HubHelpPanel.gameObject.SetActive(infoComponent == mInstance.HubHelpPanel);
    }

    if (mInstance.HubMoreGamesPanel != null) {
      mInstance.HubMoreGamesPanel.gameObject.SetActive(infoComponent == mInstance.HubMoreGamesPanel);
    }
  }

  /// <summary>
  /// Returns true only for a case-sensitive match with one of the commands below.
  /// </summary>
  public bool HubSelectableActivated(string command) {
    if (String.Compare(command, "HubShowControlInfo") == 0) {
      ShowInfoUI(HubControlUI);
      return true;
    }

    if (String.Compare(command, "HubShowVehicleInfo") == 0) {
      ShowInfoUI(HubVehicleUI);
      return true;
    }

    if (String.Compare(command, "HubShowTowerInfo") == 0) {
      ShowInfoUI(HubTowerUI);
      return true;
    }

    if (String.Compare(command, "HubShowAbilityInfo") == 0) {
      ShowInfoUI(HubAbilityUI);
      return true;
    }

    if (String.Compare(command, "HubShowAboutInfo") == 0) {
      ShowInfoUI(HubAboutUI);
      return true;
    }

    if (String.Compare(command, "HubShowMainMenu") == 0) {
      ShowInfoUI(null);
      return true;
    }

    if (String.Compare(command, "HubShowHelpPanel") == 0) {
      ShowInfoUI(HubHelpPanel);
      return true;
    }

    // Profile change first, then a faded hub reload.
    if (String.Compare(command, "HubRecoverLegacySave") == 0) {
      CGame.Instance.RecoverLegacyProfile();
      StartCoroutine(ReloadHubSequence());
      return true;
    }

    if (String.Compare(command, "HubKeepNewSave") == 0) {
      CGame.Instance.DiscardLegacyProfile();
      StartCoroutine(ReloadHubSequence());
      return true;
    }

    if (String.Compare(command, "BackToMainMenu") == 0) {
      if (HubController.Instance != null) {
        HubController.Instance.SelectMainMenu(true);
      }
      return true;
    }

    return false;
  }

  private IEnumerator ReloadHubSequence() {
    CameraManager.Fade(eCameraType.Primary, eCameraFadeMode.Out, 0.25f);
    // Waits 0.1 seconds beyond the 0.25 second fade so the reload happens on a faded-out screen.
    yield return new WaitForSeconds(0.35f);
    CGame.Instance.ReloadHub();
  }

	public void OnMainMenuSelected(bool selected) {
		if (BackToMainMenuSelectable != null) {
			BackToMainMenuSelectable.CanSelect = !selected;
		}

		if (!selected) {
			// This turns the main panel on, which the SetActive below then overrides.
			ShowInfoUI(null, force: true);
		}

		if (MainPanelObject != null) {
			MainPanelObject.SetActive(selected);
		}

		if (BackToMainMenuObject != null) {
			BackToMainMenuObject.SetActive(!selected);
		}

		//Show won panel if game beat and won panel hasn't been seen.
		CProgressionElement progression = CGame.Instance.Player.ProgressionElement;
		// The flag is set and saved at once so the panel appears a single time; opening it also
		// hides the main panel.
		if (progression != null && progression.WonTheGame() && !progression.SawGameWinPanel) {
			ShowInfoUI(HubWonGameUI);

			progression.SawGameWinPanel = true;
			CGame.Instance.SaveProfile();
		}
	}
}
