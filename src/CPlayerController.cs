/*
 * Turns controller input and gaze into player actions each frame. OnUpdate first forwards button
 * presses to the current selectable and handles pause, VR power, recentering and tower cycling. It
 * then sphere-casts along the primary camera's input direction to pick and select the best
 * Selectable, setting the controller's target to that selectable's unit. OnLateUpdate places the
 * world cursor and sizes the laser pointer using the hit position stored by the selection step, so
 * selection must run before the cursor update. The static CurrentSelectable mirrors the instance's
 * choice.
 */
using System.Linq;
using InControl;
using UnityEngine;

public class CPlayerController : CEntityController {
    private Selectable mCurrentSelectable;
    private Vector3 mCurrentSelectableHitPos;

    private GameObject mWorldCursorObject;
    private ParticleSystem mWorldCursorEnergyFullParticleSystem;
    private CPlayer mPlayerControlTarget;
    /// <summary>
    /// Shared by the cursor raycast and the selection sphere cast; each caller sets origin and
    /// direction before use.
    /// </summary>
    private Ray mCachedRay = new Ray();

    public CPlayerController(CEntity controlTarget) : base(controlTarget) {
        mPlayerControlTarget = controlTarget as CPlayer;
    }

    public static Selectable CurrentSelectable { get; protected set; }

    public override void Cleanup() {
        base.Cleanup();
    }

    public override void OnUpdate() {
        UpdateInput();
        UpdateSelection();

        // Input and selection keep running after a loss; only the base update is skipped.
        if(CGame.Instance.GameLost) return;
        base.OnUpdate();
    }

    public override void OnLateUpdate() {
        UpdateWorldCursor();

        base.OnLateUpdate();
    }

    Vector3 GetInputLookDirection() {
        return CameraManager.Instance.GetInputTransform(eCameraType.Primary).forward;
    }

    void UpdateWorldCursor() {
        var inputTransform = CameraManager.Instance.GetInputTransform(eCameraType.Primary);
        var laserTX = GameHook.Instance.LaserPointer.transform;

        // The cursor prefab is instantiated on first use, and the first particle system in its
        // hierarchy is kept for the energy-full effect.
        if (mWorldCursorObject == null) {
            mWorldCursorObject = UnityEngine.Object.Instantiate(CResourceCache.Load("Prefabs/UI/World Cursor")) as GameObject;
            mWorldCursorEnergyFullParticleSystem = mWorldCursorObject.GetComponentInChildren(typeof(ParticleSystem)) as ParticleSystem;
        }

        laserTX.gameObject.SetActive(!mPlayerControlTarget.UsingVRPower);

        mCachedRay.origin = inputTransform.position;
        mCachedRay.direction = GetInputLookDirection();
        RaycastHit hit;
        var hitWorld = Physics.Raycast(mCachedRay, out hit, GetPlayerRaycastLength());

        // With VR power active, or with nothing hit and nothing selected, the cursor and laser
        // extend to full raycast length. Otherwise the cursor sits at the selected object's hit
        // distance along the look direction, or at the world hit point, and the laser stretches to
        // it.
        if (mPlayerControlTarget.UsingVRPower || !hitWorld && mCurrentSelectable == null) {
            mWorldCursorObject.transform.position = inputTransform.position + (inputTransform.forward * GetPlayerRaycastLength());
            laserTX.localScale = new Vector3(laserTX.localScale.x, laserTX.localScale.y, GetPlayerRaycastLength());
        } else {
            var targetPos = mCurrentSelectable != null ? inputTransform.position + (inputTransform.forward * Vector3.Distance(inputTransform.position, mCurrentSelectableHitPos)) : hit.point;
            mWorldCursorObject.transform.position = targetPos;
            mWorldCursorEnergyFullParticleSystem.SetEmissionEnabled(mPlayerControlTarget.StatElement.GetStat<CStatEnergy>().GetFraction() >= 1);
            laserTX.localScale = new Vector3(laserTX.localScale.x, laserTX.localScale.y, Vector3.Distance(laserTX.position, targetPos));
        }
    }
    
    float GetPlayerRaycastLength() {
        // Returns 100 when a HubController instance exists and 40 otherwise; the cursor ray and
        // the selection cast both use this length.
        return HubController.Instance == null ? 40 : 100;
    }

    void UpdateInput() {
        InputDevice iDev = InControl.InputManager.ActiveDevice;

        // Buttons one to four map to indices 0 to 3, and each press and each release is forwarded
        // separately.
        if (mCurrentSelectable != null) {
            if (iDev.Action1.WasPressed) mCurrentSelectable.OnActivate(0, true);
            if (iDev.Action1.WasReleased) mCurrentSelectable.OnActivate(0, false);
            if (iDev.Action2.WasPressed) mCurrentSelectable.OnActivate(1, true);
            if (iDev.Action2.WasReleased) mCurrentSelectable.OnActivate(1, false);
            if (iDev.Action3.WasPressed) mCurrentSelectable.OnActivate(2, true);
            if (iDev.Action3.WasReleased) mCurrentSelectable.OnActivate(2, false);
            if (iDev.Action4.WasPressed) mCurrentSelectable.OnActivate(3, true);
            if (iDev.Action4.WasReleased) mCurrentSelectable.OnActivate(3, false);
        }

        // Releasing Action3 with full energy fires the VR power, in addition to any Action3
        // release already forwarded to a selectable above.
        if (!SimTime.paused && iDev.Action3.WasReleased && mPlayerControlTarget.StatElement.GetStatFraction<CStatEnergy>() >= 1) {
            mPlayerControlTarget.ActivateVRPower();
        }

        if (iDev.GetControl(InputControlType.Start).WasPressed && UIHUDController.Instance != null) {
            // The HUD gets the Start press first. Only if it returns false does Start toggle pause
            // during Running or Paused, or otherwise start the map unless placement is blocked.
            if (UIHUDController.Instance.OnStartPressed() == false) {
                if (CGame.Instance.CurrentMap.State == eMapState.Running ||
                    CGame.Instance.CurrentMap.State == eMapState.Paused) {
                    CGame.Instance.TogglePause();
                } else if (!mPlayerControlTarget.BlockPlacement) {
                    CGame.Instance.CurrentMap.SetState(eMapState.Running);
                }
            }
        }

        // forces VR recenter.
        if(iDev.GetControl(InputControlType.Back).WasPressed) {
            if(UnityEngine.VR.VRSettings.enabled) {
                UnityEngine.VR.InputTracking.Recenter();
            }
        }

        if (UIHUDController.Instance != null && !mPlayerControlTarget.BlockPlacement) {
            if (iDev.GetControl(InputControlType.LeftBumper).WasPressed) {
                UIHUDController.Instance.CycleTowerType(false);
            }

            if (iDev.GetControl(InputControlType.RightBumper).WasPressed) {
                UIHUDController.Instance.CycleTowerType(true);
            }
        }

        if (Input.GetKeyDown(KeyCode.Y)) {
            GameHook.ToggleYInvert();
        }
    }

    void OnTimeScale(ref float timeScale) {
        timeScale = timeScale * 0.1f;
    }

    private void UpdateSelection() {
        // The mask is a single bit at the index of the "Selectable" layer.
        Selectable sel = GetBestRaycastHit(CameraManager.Instance.GetInputTransform(eCameraType.Primary), GetPlayerRaycastLength(), 1 << LayerMask.NameToLayer("Selectable"));
        Select(sel);
    }

    Selectable GetBestRaycastHit(Transform t, float distance, int layerMask) {
        mCachedRay.origin = t.position;
        mCachedRay.direction = GetInputLookDirection();
        RaycastHit[] hits = Physics.SphereCastAll(mCachedRay, 0.85f, distance, layerMask);

        Selectable bestHit = null;
        var bestHitScore = float.PositiveInfinity;
        mCurrentSelectableHitPos = Vector3.zero;
        for(int i = 0; i < hits.Length; i++) {
            var hitComponent = hits[i].collider.transform.GetComponent<Selectable>();
            if (hitComponent == null) continue;

            if (hitComponent.CanBeSelected() == false) continue;

            var hitDir = hitComponent.transform.position - t.position;
            var hitSqDist = hitDir.sqrMagnitude;
            var dot = Vector3.Dot(t.forward, hitDir.normalized);
            var hitAngle = Mathf.Acos(Mathf.Clamp(dot, -1f, 1f)) * Mathf.Rad2Deg;

            // Lower scores win, and angle dominates: a selectable 5 m ahead on-axis scores 25 from
            // its squared distance, while one 2 m away but 2 degrees off scores 4 + 800 = 804.
            var hitScore = (hitSqDist * 1f) + // 1 point for each meter of distance
                           (hitAngle * hitAngle * hitAngle * 100f); // one point for each degree offset from the center cubed, multiplied by 100

            // Equal scores pass this check, so among tied hits the later one wins.
            if (hitScore > bestHitScore) continue;

            bestHit = hitComponent;
            bestHitScore = hitScore;
            mCurrentSelectableHitPos = hits[i].point;
        }

        return bestHit;
    }

    /// <summary>
    /// Selection goes through the static Selectable.Select before the fields are updated. Only a
    /// SelectableUnit sets a target; any other selectable, or none, clears it.
    /// </summary>
    protected virtual void Select(Selectable selectable) {
        Selectable.Select(selectable);
        mCurrentSelectable = selectable;
        CurrentSelectable = mCurrentSelectable;

        if(selectable != null) {
            if(selectable is SelectableUnit) {
                var unit = (selectable as SelectableUnit).OwnerEntity;
                SetTarget(unit);
            } else {
                SetTarget(null);
            }
        } else {
            SetTarget(null);
        }
    }
}
