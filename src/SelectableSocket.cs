/*
 * Specialises selection for a tower socket found among the parent's children. A frozen socket
 * shows a break-ice reticle and outlines its ice objects instead of being selected. A socket
 * holding a tower shows a sell/upgrade reticle, highlights the tower and hides the default
 * reticles, while an empty socket falls back to the base reticle. Activation input passes through
 * the sell/upgrade reticle's details and sell-confirmation steps before the base command handling.
 */
using UnityEngine;


public class SelectableSocket : Selectable
{
    TowerSocket mTowerSocket;

    public TowerSocket Socket
    {
        get
        {
            return mTowerSocket;
        }
    }
    
    public GameObject BreakIceReticlePrefab;
    public GameObject SellUpgradeReticlePrefab;
    public EchoGameObject[] IceEchoGameObjects;

    private GameObject mBreakIceReticleObject;
    private GameObject mSellUpgradeReticleObject;
    private UISellUpgradeReticle mSellUpgradeReticleComponent;

    public override void Awake()
    {
        base.Awake();

        if (transform.parent != null)
        {
            // GetComponentInChildren checks the parent itself as well as its children.
            mTowerSocket = transform.parent.GetComponentInChildren<TowerSocket>();
        }

        if (mTowerSocket == null)
        {
            CLog.Error("no tower socket found on parent object of SelectableTower component");
        }

        if (BreakIceReticlePrefab != null)
        {
            mBreakIceReticleObject = SetupOrientedObject(BreakIceReticlePrefab);
        }

        // Created without a null check, so SellUpgradeReticlePrefab must be set; the rest of the
        // class uses this object and its UISellUpgradeReticle unconditionally.
        mSellUpgradeReticleObject = SetupOrientedObject(SellUpgradeReticlePrefab);
        mSellUpgradeReticleComponent = mSellUpgradeReticleObject.GetComponent<UISellUpgradeReticle>();

        CGame.Instance.MapSetupCompleteHandler += OnMapSetupComplete;
    }

    protected override void OnEnable()
    {
        // OnDisable unsubscribes, so a socket enabled again subscribes again (once: Awake has subscribed).
        CGame.Instance.MapSetupCompleteHandler -= OnMapSetupComplete;
        CGame.Instance.MapSetupCompleteHandler += OnMapSetupComplete;

        base.OnEnable();
    }

    protected override void OnDisable()
    {
        CGame.Instance.MapSetupCompleteHandler -= OnMapSetupComplete;

        base.OnDisable();
    }

    private void OnMapSetupComplete()
    {
        if (mBreakIceReticleObject != null)
        {
            UIBreakIceReticle breakIceReticle = mBreakIceReticleObject.GetComponent<UIBreakIceReticle>();
            if (breakIceReticle != null)
            {
                // Fills in the current map's socket unlock cost once map setup has completed.
                breakIceReticle.Setup(CGame.Instance.CurrentMap.Proto.SocketUnlockCost);
            }
        }
    }

    /// <summary>
    /// Runs before base.LateUpdate, so the suppression flag set here takes effect in the same
    /// frame. The break-ice reticle hides itself once the socket thaws and otherwise only turns
    /// toward the camera, without scaling.
    /// </summary>
    public override void LateUpdate()
    {
        if (mBreakIceReticleObject != null && mBreakIceReticleObject.activeSelf)
        {
            if (!mTowerSocket.Frozen)
            {
                ShowHideBreakIceHelperVisuals(false);
            }
            else
            {
                mBreakIceReticleObject.transform.rotation = Quaternion.LookRotation((GetOrientTargetPosition() - transform.position).normalized, mCameraRootTransform.transform.up);
            }
        }

        if (mTowerSocket.Tower == null)
        {
            // Show reticle that shows tower info
            mSuppressDefaultReticle = false;
            mSellUpgradeReticleObject.SetActive(false);
            mSellUpgradeReticleComponent.ShowDetails = false;
            mSellUpgradeReticleComponent.ShowSellConfirmation = false;

            // The base class hides the reticle while a tower is present, so it is shown again once
            // the socket is empty and still selected.
            if (Selected && mReticleObject != null && !mReticleObject.activeSelf)
            {
                mReticleObject.SetActive(true);
            }
        }
        else
        {
            // Prefab that shows on mouse hover should be hidden if there is a tower
            mSuppressDefaultReticle = true;
        }

        base.LateUpdate();
    }

    /// <summary>
    /// Not an override: base-class code still calls Selectable's version, so this camera position
    /// is used only for the break-ice rotation above.
    /// </summary>
    protected Vector3 GetOrientTargetPosition()
    {
        return CameraManager.Instance.GetCameraTransform(eCameraType.Primary).position;
    }

    /// <summary>
    /// A frozen socket only shows the break-ice visuals and skips base.OnSelect, so it never
    /// becomes Selected and raises no hover event. The sell/upgrade reticle is set up only on the
    /// call that switches it on.
    /// </summary>
    public override void OnSelect()
    {
        if (mTowerSocket.Frozen)
        {
            ShowHideBreakIceHelperVisuals(true);
        }
        else
        {
            if (mTowerSocket.Tower != null)
            {
                if (!mSellUpgradeReticleObject.activeSelf)
                {
                    mSellUpgradeReticleObject.SetActive(true);
                    mSellUpgradeReticleComponent.Setup(mTowerSocket.Tower as CUnit, false);
                }
            }

            if (mTowerSocket.Tower != null)
            {
                if (mTowerSocket.Tower.ObjectLink != null)
                {
                    (mTowerSocket.Tower.ObjectLink as TowerEntityLink).SetHighlighted(true);
                }
            }

            base.OnSelect();
        }
    }

    /// <summary>
    /// Clears the socket visuals before base.OnDeselect, so they are cleared even when the socket
    /// was never marked selected, as when it was frozen.
    /// </summary>
    public override void OnDeselect()
    {
        ShowHideBreakIceHelperVisuals(false);
        mSellUpgradeReticleObject.SetActive(false);
        mSellUpgradeReticleComponent.ShowDetails = false;
        mSellUpgradeReticleComponent.ShowSellConfirmation = false;

        mSuppressDefaultReticle = false;

        if (mTowerSocket.Tower != null)
        {
            if (mTowerSocket.Tower.ObjectLink != null)
            {
                (mTowerSocket.Tower.ObjectLink as TowerEntityLink).SetHighlighted(false);
            }
        }

        base.OnDeselect();
    }

    public override bool CanBeSelected()
    {
        if (CGame.Instance.Player.BlockPlacement)
        {
            // Tutorial is not allowing object selection or interaction
            return false;
        }

        return base.CanBeSelected();
    }

    /// <summary>
    /// While the sell/upgrade reticle is open, the first press of command 0 only opens its details,
    /// and any other input before that is taken here without reaching the base class. With details
    /// shown, the first press of command 3 opens the sell confirmation; anything else goes to
    /// base.OnActivate.
    /// </summary>
    public override bool OnActivate(int commandIndex, bool down)
    {
        if (mSellUpgradeReticleObject.activeSelf)
        {
            if (!mSellUpgradeReticleComponent.ShowDetails)
            {
                if (commandIndex == 0 && down)
                {
                    mSellUpgradeReticleComponent.ShowDetails = true;
                }

                return true;
            }

            if (commandIndex == 3 && down && !mSellUpgradeReticleComponent.ShowSellConfirmation)
            {
                mSellUpgradeReticleComponent.ShowSellConfirmation = true;
                return true;
            }
        }

        return base.OnActivate(commandIndex, down);
    }

    private void ShowHideBreakIceHelperVisuals(bool show)
    {
        if (mBreakIceReticleObject == null)
        {
            return;
        }

        mBreakIceReticleObject.SetActive(show);

        for (int i = 0; i < IceEchoGameObjects.Length; ++i)
        {
            IceEchoGameObjects[i].Outline(show);
        }
    }
}
