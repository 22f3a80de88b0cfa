using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A clickable button placed in the world, driven by a Selectable found among its children. Awake
/// builds hover and pressed copies of the first face renderer, each tinted by scaling the
/// material's _echoRGBA colour. The hover and click handlers then switch which of the face and
/// these copies is visible. Update shows or hides the visual and the selectable according to the
/// current map state. Activation runs an optional confirm step, then passes the command to the hub
/// UI or matches it against a fixed set of game commands.
/// </summary>
public class UIWorldButton : MonoBehaviour
{
    // The visual is the object that receives any hover or click color-change feedback
    public GameObject Visual;

    // The according object is visible when the control is in selected state.
    public GameObject SelectedVisual;

    /// <summary>
    /// When this is empty, Update leaves the button in its current state, which Awake sets to
    /// active.
    /// </summary>
    public eMapState[] ActiveMapStates;

    // The renderers that should change color when hovered / pressed - these will be adjusted so they begin in the specified 'default color'
    [UnityEngine.Serialization.FormerlySerializedAs("HoverRenderers")]
    public Renderer[] FaceRenderers;
    public bool ConfirmToActivate = false;
    public string ConfirmText;
    public TMPro.TextMeshPro ConfirmLabel;
    public GameObject ConfirmObject;

    public bool HiddenInDemo;

    public TMPro.TextMeshPro MainTextLabel;
    public Color MainTextDefaultColor;

    // cached controls we grab from the hierarchy
    protected Selectable mSelectable;

    // cached shader color property ID
    protected int mColorPropertyID;

    protected bool mActive;

    // State
    protected bool mConfirmShown;

    // Colors in which to display the control in these states:
    protected Color mHoveredColor ;
    protected Color mDefaultColor;
    protected Color mPressedColor;

    protected bool mHovered;

    // pegs holding autoPressed & autoHovered objects
    protected GameObject mAutoPressedObject;
    protected GameObject mAutoHoveredObject;

    protected virtual void Awake()
    {
        // cache the color property ID
        mColorPropertyID = Shader.PropertyToID("_echoRGBA") ;

        // auto-set the faceRenderers array if it's empty but we have a visual
        if ((FaceRenderers.Length == 0) && (Visual != null))
        {
            Renderer[] renderers = Visual.GetComponentsInChildren<Renderer>(true);
            for (int i = 0; i < renderers.Length; ++i)
            {
                if (renderers[i] == null || !renderers[i].enabled)
                    continue;

                Array.Resize(ref FaceRenderers, 1);
                FaceRenderers[0] = renderers[i];
                break;
            }
        }

        // grab default color if we have a renderer specified
        if (FaceRenderers != null && FaceRenderers.Length > 0)
        {
            // For example, a default of (0.2, 0.3, 0.4) gives a hovered RGB of (0.4, 0.6, 0.8) and
            // a pressed RGB of (0.1, 0.15, 0.2), each passed through WithAlpha(1.0f).
            mDefaultColor = FaceRenderers[0].sharedMaterial.GetVector(mColorPropertyID);
            mHoveredColor = (mDefaultColor * GetHoveredColorMultiplier()).WithAlpha(1.0f) ;
            mPressedColor = (mDefaultColor * GetPressedColorMultiplier()).WithAlpha(1.0f) ;

            // clone the objects that do the autohover and pressed styles
            mAutoHoveredObject = AutoCreateButtonVersion(FaceRenderers[0], mHoveredColor);
            mAutoPressedObject = AutoCreateButtonVersion(FaceRenderers[0], mPressedColor);
        }

        mSelectable = GetComponentInChildren<Selectable>() ;
        if (mSelectable != null)
        {
            // Each subscription here has a matching removal in OnDestroy.
            mSelectable.SelectableActivatedHandler += OnSelectableActivated;
            mSelectable.SelectableClickedHandler += OnInputClick;
            mSelectable.SelectableHoveredHandler += OnHover;
        }


        if(ConfirmLabel != null)
        {
            ConfirmLabel.text = ConfirmText ;
        }

        if (MainTextLabel != null)
        {
            MainTextDefaultColor = MainTextLabel.faceColor;
        }

        // Forcing applies both calls even where the field already matches, as mHovered does at
        // false, so the face, the copies and the text colour start in the unhovered look.
        SetActive(true, true) ;
        SetVisualHovered(false, true);
    }

    private GameObject AutoCreateButtonVersion(Renderer sourceRenderer, Color newColor)
    {
        if (sourceRenderer == null)
            return null;

        // The clone is made a sibling of the source with the same local position, scale and
        // rotation, so it overlaps the original exactly.
        GameObject go = GameObject.Instantiate(sourceRenderer.gameObject);
        go.name = sourceRenderer.gameObject.name + " " + newColor ;
        go.transform.parent = sourceRenderer.transform.parent;
        go.transform.localPosition = sourceRenderer.transform.localPosition;
        go.transform.localScale = sourceRenderer.transform.localScale;
        go.transform.localRotation = sourceRenderer.transform.localRotation;

        Renderer newRenderer = go.GetComponent<Renderer>();
        // Reading material gives the clone its own material instance, so the tint does not change
        // the shared material the original face uses.
        newRenderer.material.SetVector(mColorPropertyID, newColor.ToVector4());
        go.SetActive(false);

        return go;
    }

    protected virtual void Update()
    {
        // Are we currently active?
        if( (CGame.Instance.CurrentMap != null) && (ActiveMapStates.Length > 0 ) )
        {
            eMapState curState = CGame.Instance.CurrentMap.State ;
            bool activated = false ;
            for(int i=0; i<ActiveMapStates.Length; ++i)
            {
                if( curState == ActiveMapStates[i] )
                {
                    SetActive(true, false);
                    activated = true ;
                    break ;
                }
            }
            if(!activated)
            {
                SetActive(false, false);
            }
        }
    }

    private void SetActive(bool active, bool force)
    {
        if (!force)
        {
            if (active == mActive)
            {
                return;
            }
        }

        mActive = active;
        
        if (Visual != null)
        {
            Visual.SetActive(active);
        }

        if (mSelectable != null)
        {
            mSelectable.gameObject.SetActive(active);
        }
    }
    
    protected virtual void OnDestroy()
    {
        if (mSelectable != null)
        {
            mSelectable.SelectableActivatedHandler -= OnSelectableActivated;
            mSelectable.SelectableClickedHandler -= OnInputClick;
            mSelectable.SelectableHoveredHandler -= OnHover;
        }
    }

    protected virtual void OnInputClick(Selectable selectable, bool down)
    {
        SetVisualPressed(down);
    }

    protected virtual void OnHover(Selectable selectable, bool hovered)
    {
        if (hovered)
        {
            SetVisualHovered(true, false);
        }
        else
        {
            SetVisualHovered(false, false);
            // Moving off the button also dismisses a pending confirm prompt, so the next
            // activation asks again.
            ShowConfirm(false);
        }
    }

    private void SetVisualHovered(bool hovered, bool force=false)
    {
        if (mHovered == hovered && !force)
        {
            return;
        }

        mHovered = hovered;

        if ( (FaceRenderers != null) && (FaceRenderers.Length > 0))
        {
            mAutoHoveredObject.SetActive(mHovered);
        }

        if (mAutoHoveredObject != null)
        {
            FaceRenderers[0].enabled = !mHovered;
        }

        if (mAutoPressedObject != null)
        {
            mAutoPressedObject.SetActive(false);
        }

        // Set text color
        if( MainTextLabel != null )
        {
            // Unhovered text uses the default colour scaled to 75%; for example, an RGB of (1,
            // 0.8, 0.4) becomes (0.75, 0.6, 0.3).
            MainTextLabel.faceColor = hovered ? MainTextDefaultColor : (MainTextDefaultColor * 0.75f).WithAlpha(1.0f) ;
        }
    }

    private void SetVisualPressed(bool pressed)
    {
        if ((FaceRenderers != null) && (FaceRenderers.Length > 0))
        {
            // While pressed, only the pressed copy is visible; on release, either the hovered copy
            // or the plain face returns, depending on mHovered.
            mAutoHoveredObject.SetActive(!pressed && mHovered);
        }

        if (mAutoHoveredObject != null)
        {
            FaceRenderers[0].enabled = !pressed && !mHovered;
        }

        if (mAutoPressedObject != null)
        {
            mAutoPressedObject.SetActive(pressed);
        }
    }

    private void ShowConfirm(bool show)
    {
        // Without ConfirmToActivate the prompt is never shown and ConfirmObject is not touched.
        if (!ConfirmToActivate)
            return;

        mConfirmShown = show;
        ConfirmObject.SetActive(show);
    }

    protected virtual bool OnSelectableActivated(Selectable selectable, string command)
    {
        // An inactive button reports false, so the activation counts as unhandled.
        if (!mActive)
            return false;

        // If we need to confirm, toggle confirm..
        if (ConfirmToActivate)
        {
            // The first activation shows the prompt and stops there; a second activation while the
            // prompt is shown hides it and goes on to run the command.
            if (mConfirmShown)
            {
                ShowConfirm(false);
            }
            else
            {
                ShowConfirm(true);
                return true;
            }
        }

        // The hub UI gets the first chance at every command; the commands below are compared only
        // when it declines or when there is no hub.
        if (HubController.Instance != null && HubController.Instance.MainHubUI.HubSelectableActivated(command))
        {
            // handled by Hub Controller
            return true;
        }
        if (string.Compare(command, "StartMap") == 0)
        {
            if(CGame.Instance.CurrentMap.State != eMapState.Running)
            {
                CGame.Instance.CurrentMap.SetState( eMapState.Running ) ;
            }
            return true;
        }
        else if (string.Compare(command, "Pause") == 0)
        {
            CGame.Instance.SetPaused(true);
            return true;
        }
        else if (string.Compare(command, "Resume") == 0)
        {
            CGame.Instance.SetPaused(false);
            return true;
        }
        else if (string.Compare(command, "FastForward") == 0)
        {
            SimTime.ToggleFastForward();
            return true;
        }
        else if (string.Compare(command, "NextMap") == 0)
        {            
            CMapProto mapProto = CGame.Instance.CurrentMap.Proto;
                        
            // A map flagged WinGame returns to the hub instead of loading another map. Otherwise
            // only the first entry of UnlockMaps is loaded, and with no entries the command does
            // nothing but still returns true.
            if (mapProto.MapFlags.Contains(eMapFlag.WinGame))
            {
                // if this map has a win-game flag, send us back to hub
                StartCoroutine(BackToHubSequence());
            }
            else
            {
                // normally, goto next map.
                List<string> linkedMaps = mapProto.UnlockMaps;
                if ( linkedMaps != null && linkedMaps.Count > 0 )
                {
                    GameHook.Instance.StartLoadingMap(linkedMaps[0], CGame.Instance.CurrentMap.MapMode);
                }
            }
            return true;
        }
        else if(string.Compare(command, "QuitMap" ) == 0)
        {
            if(SimTime.paused)
            {
                CGame.Instance.SetPaused( false );
            }

            StartCoroutine(BackToHubSequence());                                   
            return true;
        }
        else if (string.Compare(command, "Replay") == 0)
        {
            CGame.Instance.RestartRequested = true ;
            return true ;
        }
        else if(string.Compare(command, "GoToMaps") == 0)
        {
            if(HubController.Instance != null)
            {
                HubController.Instance.AutoSelectMapItem(false);
            }
            return true;
        }
        else if(string.Compare(command, "ActivateVRPower") == 0)
        {            
            CGame.Instance.Player.ActivateVRPower();
            return true;
        }

        // Any command not matched above returns false, telling the caller it was not handled.
        return false;
    }

    IEnumerator BackToHubSequence()
    {
        CameraManager.Fade(eCameraType.Primary, eCameraFadeMode.Out, 0.25f);
        // The wait is 0.1 s longer than the 0.25 s fade, so the fade has finished before ExitToHub
        // runs.
        yield return new WaitForSeconds(0.35f);
        CGame.Instance.ExitToHub();
    }

    /// <summary>
    /// Subclasses can override these two multipliers to change the tints; with the defaults, the
    /// hovered colour is twice the default colour and the pressed colour is half.
    /// </summary>
    protected virtual float GetPressedColorMultiplier()
    {
        return 0.5f;
    }
    protected virtual float GetHoveredColorMultiplier()
    {
        return 2.0f;
    }
}
