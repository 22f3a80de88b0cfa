/*
 * Base component for objects the player can pick out in the world. Every enabled instance sits in
 * one static list, and the static Select walks that list so that only the chosen instance can end
 * up selected. Selecting swaps an untargeted reticle for a targeted one, both instantiated as
 * children, and LateUpdate turns them toward the camera root and scales them by distance.
 * Activation runs a numbered entry of ActivationCommands, counts it against ActivationMax and
 * reports it through SelectableActivatedHandler, while the clicked and hovered handlers report raw
 * input and hover changes.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Object whose details can be shown in the UI
/// </summary>
public class Selectable : MonoBehaviour
{
    public delegate bool OnSelectableActivated(Selectable selectable, string command);

    public delegate void OnSelectableClicked(Selectable selectable, bool down);

    public delegate void OnSelectableHovered(Selectable selectable, bool hovered);

    public bool CanSelect = true;

    // Can this object be selected while the game is paused?
    public bool SelectWhilePaused = true;

    // Scale to be applied when this object is selected
    public float SelectedScale = 1.0f;

    // Should the reticle prefab be orientated towards the player when this object is selected?
    public bool OrientReticleToCamera = true;

    // Should the reticle prefab's size change depending on how far away this object is?
    public bool ScaleReticleWithDistance = true;

    public GameObject ReticlePrefab;

    public GameObject UntargetedReticlePrefab;

    // The commands that can be invoked when activating this object
    public SelectableActivationCommand[] ActivationCommands;

    // How many times can this object be activated?  0 means unlimited
    public int ActivationMax;

    // Usually button activation is triggered on button down
    // But some widgets (MapUnlock) need the button up event
    public bool ActivateOnDown;

    // Whether to show button hints on selection.
    public bool ShowGamepadHelp;

    public string HoverSound = string.Empty;

    protected GameObject mReticleObject;
    private GameObject mUntargetedReticleObject;
    protected Transform mCameraRootTransform;
    protected bool mSelected;
    protected int mActivationCount;
    protected UIGamepadHelp mGamepadHelpComponent;

    /// <summary>
    /// Handlers default to no-op lambdas so they can be invoked without a null check; the default
    /// activation handler reports false.
    /// </summary>
    public OnSelectableActivated SelectableActivatedHandler = new OnSelectableActivated((Selectable selectable, string command) => { return false; });

    public OnSelectableClicked SelectableClickedHandler = new OnSelectableClicked((Selectable selectable, bool down) => { });

    public OnSelectableHovered SelectableHoveredHandler = new OnSelectableHovered((Selectable selectable, bool hovered) => { });

    /// <summary>
    /// Shared by all instances; OnEnable adds and OnDisable removes, so only enabled selectables
    /// take part in Select.
    /// </summary>
    private static List<Selectable> mRegisteredSelectables = new List<Selectable>();
    public static List<Selectable> RegisteredSelectables
    {
        get
        {
            return mRegisteredSelectables;
        }
    }

    public bool Selected
    {
        get
        {
            return mSelected;
        }
    }

    /// <summary>
    /// When true, LateUpdate hides both default reticles every frame instead of orienting them.
    /// </summary>
    protected bool mSuppressDefaultReticle
    {
        get;
        set;
    }


    public virtual void Awake()
    {
        if (ReticlePrefab != null)
        {
            this.mReticleObject = SetupOrientedObject(ReticlePrefab);
        }

        if (UntargetedReticlePrefab != null)
        {
            this.mUntargetedReticleObject = SetupOrientedObject(UntargetedReticlePrefab);
            // The untargeted reticle starts visible; OnSelect and OnDeselect swap it with the
            // targeted one.
            this.mUntargetedReticleObject.SetActive(true);
        }

        if (ShowGamepadHelp)
        {
            GameObject gamepadHelpObjectInstance = Instantiate(GameHook.Instance.GamepadHelpPrefab);

            if (gamepadHelpObjectInstance != null)
            {
                this.mGamepadHelpComponent = gamepadHelpObjectInstance.GetComponent<UIGamepadHelp>();

                gamepadHelpObjectInstance.transform.parent = transform;
                gamepadHelpObjectInstance.transform.localPosition = Vector3.zero;
                gamepadHelpObjectInstance.transform.localRotation = Quaternion.identity;

                // The layer comes from the virtual GetSubObjectLayer, so subclasses can put the
                // help on another layer.
                gamepadHelpObjectInstance.SetLayerRecursively(GetSubObjectLayer());

                // The first command is labelled on the A button and the second on X; further
                // commands get no hint.
                if (ActivationCommands.Length > 0)
                {
                    mGamepadHelpComponent.SetControlHelp(eXboxControl.A, ActivationCommands[0].ActivationCommandDisplayString);
                }

                if (ActivationCommands.Length > 1)
                {
                    mGamepadHelpComponent.SetControlHelp(eXboxControl.X, ActivationCommands[1].ActivationCommandDisplayString);
                }
            }
            else
            {
                CLog.Error("gamepad help object was not successfully created");
            }
        }
    }

    // Use this for initialization
    public virtual void Start()
    {
        // UpdateOrientedObject takes its up axis from this transform and, through the base
        // GetOrientTargetPosition, its target as well.
        this.mCameraRootTransform = CameraManager.Instance.GetCameraRootObject(eCameraType.Primary).transform;
    }

    protected virtual void OnEnable()
    {
        Selectable.mRegisteredSelectables.Add(this);
    }

    protected virtual void OnDisable()
    {
        Selectable.mRegisteredSelectables.Remove(this);
    }

    protected virtual int GetSubObjectLayer()
    {
        return LayerMask.NameToLayer("Default");
    }

    /// <summary>
    /// Selects the given selectable if its CanSelect is true and deselects every other registered
    /// one; passing null deselects all. Only CanSelect is checked here, not CanBeSelected. Repeated
    /// calls for the same object do nothing further, because OnSelect and OnDeselect return early
    /// when the state already matches.
    /// </summary>
    public static void Select(Selectable selectable)
    {
        for (int index = 0; index < mRegisteredSelectables.Count; ++index)
        {
            Selectable s = mRegisteredSelectables[index];

            if (!s.CanSelect)
            {
                if (s.Selected)
                {
                    s.OnDeselect();
                }
            }
            else if (selectable == s)
            {
                s.OnSelect();
            }
            else
            {
                s.OnDeselect();
            }
        }
    }

	/// <summary>
	/// Instantiates the prefab as a child at this object's origin with no local rotation; a null
	/// prefab gives null.
	/// </summary>
	protected GameObject SetupOrientedObject(GameObject prefab)
	{
		if (prefab == null)
		{
			return null;
		}

        GameObject orientedObject = Instantiate(prefab);

        orientedObject.transform.parent = transform;
        orientedObject.transform.localPosition = Vector3.zero;
		orientedObject.transform.localRotation = Quaternion.identity;

		return orientedObject;
	}

    /// <summary>
    /// With the default reticles suppressed both are hidden each frame; otherwise each active one
    /// is turned and scaled. The gamepad help is oriented whenever ShowGamepadHelp is set.
    /// </summary>
    public virtual void LateUpdate()
    {
        if (mSuppressDefaultReticle)
        {
            if (mReticleObject != null)
            {
                mReticleObject.SetActive(false);
            }

            if (mUntargetedReticleObject != null)
            {
                mUntargetedReticleObject.SetActive(false);
            }
        }
        else
        {
            UpdateOrientedObject(mReticleObject);
            UpdateOrientedObject(mUntargetedReticleObject);
        }

        if (ShowGamepadHelp)
        {
            UpdateOrientedObject(mGamepadHelpComponent.gameObject);
        }
    }

	/// <summary>
	/// Null or inactive objects are skipped. The object looks from this position toward
	/// GetOrientTargetPosition, using the camera root's up axis. With distance scaling, a target 10
	/// units away and SelectedScale 1.5 give a uniform scale of 15; without it the scale is just
	/// SelectedScale.
	/// </summary>
	protected void UpdateOrientedObject(GameObject orientedObject)
	{
        if (orientedObject != null && orientedObject.activeSelf)
		{
            if (OrientReticleToCamera)
            {
                orientedObject.transform.rotation = Quaternion.LookRotation((GetOrientTargetPosition() - transform.position).normalized, mCameraRootTransform.transform.up);
            }

            if (ScaleReticleWithDistance)
            {
                orientedObject.transform.localScale = Vector3.Distance(transform.position, GetOrientTargetPosition()) * Vector3.one * SelectedScale;
            }
            else
            {
                orientedObject.transform.localScale = Vector3.one * SelectedScale;
            }
        }
    }

    protected virtual Vector3 GetOrientTargetPosition()
    {
        return this.mCameraRootTransform.position;
    }

    /// <summary>
    /// Out-of-range indices, negatives included, give null instead of throwing.
    /// </summary>
    protected SelectableActivationCommand GetActivationCommand(int commandIndex)
    {
        if (commandIndex < 0 || commandIndex >= ActivationCommands.Length)
        {
            return null;
        }

        return ActivationCommands[commandIndex];
    }

    /// <summary>
    /// ActivationMax of 0 or less means unlimited; with 3, activation is allowed while the count is
    /// 0, 1 or 2.
    /// </summary>
    protected virtual bool CanActivate()
    {
        return ActivationMax <= 0 || this.mActivationCount < ActivationMax;
    }

    /// <summary>
    /// Does nothing when already selected. OnStartSelect runs before mSelected is set, so overrides
    /// of it still see the object as unselected.
    /// </summary>
    virtual public void OnSelect()
	{
        if (mSelected)
        {
            return;
        }

        OnStartSelect();

        mSelected = true;

        if (mReticleObject != null)
        {
            mReticleObject.SetActive(true);
        }

        if (mUntargetedReticleObject != null)
        {
            mUntargetedReticleObject.SetActive(false);
        }

        // The A hint appears only while another activation is allowed and at least one command
        // exists.
        if (ShowGamepadHelp && CanActivate() && ActivationCommands.Length > 0)
        {
            mGamepadHelpComponent.SetVisible(eXboxControl.A, true);
        }
	}

    virtual protected void OnStartSelect()
    {
        if (!string.IsNullOrEmpty(HoverSound))
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(HoverSound);
        }

        SelectableHoveredHandler(this, true);
    }

    /// <summary>
    /// Returns early when not selected, raises the hover-off event first, then swaps the reticles
    /// back. The A hint is hidden whether or not CanActivate holds.
    /// </summary>
    public virtual void OnDeselect()
    {
        if (!mSelected)
        {
            return;
        }

        OnStartDeselect();

        mSelected = false;

        if (mReticleObject != null)
        {
            mReticleObject.SetActive(false);
        }

        if (mUntargetedReticleObject != null)
        {
            mUntargetedReticleObject.SetActive(true);
        }

        if (ShowGamepadHelp)
        {
            mGamepadHelpComponent.SetVisible(eXboxControl.A, false);
        }
    }

    virtual protected void OnStartDeselect()
    {
        SelectableHoveredHandler(this, false);
    }

    /// <summary>
    /// The clicked handler fires for every press and release before any check. The command runs
    /// only on the edge chosen by ActivateOnDown, only within ActivationMax and only for a valid
    /// index. The count rises only then, and the result is whatever SelectableActivatedHandler
    /// returns for the command string.
    /// </summary>
    public virtual bool OnActivate(int commandIndex, bool down)
    {
        SelectableClickedHandler(this, down);

        if (down != ActivateOnDown)
        {
            return false;
        }

        if (!CanActivate())
        {
            return false;
        }

        SelectableActivationCommand commandData = GetActivationCommand(commandIndex);

        if (commandData == null)
        {
            return false;
        }

        mActivationCount++;

        if (!string.IsNullOrEmpty(commandData.ActivationSound))
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(commandData.ActivationSound);
        }

        return SelectableActivatedHandler(this, commandData.ActivationCommand);
    }

    /// <summary>
    /// CanSelect must be true, and while SimTime is paused SelectWhilePaused must be true as well.
    /// </summary>
    public virtual bool CanBeSelected()
    {
        if (!CanSelect)
        {
            return false;
        }

        if (SimTime.paused && !SelectWhilePaused)
        {
            return false;
        }

        return true;
    }
}
