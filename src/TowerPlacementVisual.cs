/*
 * Shows a placement preview for the tower type currently selected in the HUD. The preview is the
 * matching hologram from PlacementLinks, tinted by whether the player can afford it, plus a range
 * indicator and, after a delay, a name and cost panel. Anti-air towers use a rotating aerial
 * indicator tinted through a shader property. Other types use a rotating projector whose material
 * swaps on affordability, and both indicators are sized from the tower's base range stat.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System;

[Serializable]
public class CPlacementLink
{
    public GameObject HoloObject;
	public eTowerType TowerType;
    /// <summary>
    /// A property, so Unity does not serialize it; OnEnable fills it from the hologram's children.
    /// </summary>
    public Renderer[] HoloRenderers { get; set; }
}

public class TowerPlacementVisual : MonoBehaviour
{
    public CPlacementLink[] PlacementLinks;
    public Color AerialRangeIndicatorColor = new Color(0f, 1f, 1f, 0.5f);
    public Color AerialRangeIndicatorColorCannotAfford = new Color(1f, 0f, 0f, 0.7f);

    public float RangeIndicatorRotationSpeed = 5f;

    public float ShowInfoDelay = 1f;

    [FormerlySerializedAs("RangeIndicatorObject")]
    public GameObject AerialRangeIndicatorObject;
    public Renderer AerialRangeIndicatorRenderer;

    public Projector RangeIndicatorProjector;
    public Material RangeIndicatorMaterial;
    public Material RangeIndicatorMaterialCannotAfford;

    public Material MatHoloStandard;
    public Material MatHoloCannotAfford;

    public GameObject TowerInfoObject;
    public GameObject GamepadHelpObject;
    public TMPro.TextMeshPro TowerNameText;
    public TMPro.TextMeshPro TowerCostText;
    Color mDefaultCostTextColor;
    Vector3 mDefaultNameTextPosition;

    float mElapsedWhileEnabled;

    int mAerialMaterialPropertyID;

    private void Awake()
    {
        // Stored here so Update can restore the cost colour after showing red and reset the name
        // position.
        mDefaultCostTextColor = TowerCostText.color;
        mDefaultNameTextPosition = TowerNameText.transform.localPosition;

        TowerInfoObject.SetActive(false);
    }

    private void OnEnable()
    {
        // Resetting the timer on each enable delays the info panel again every time the preview is
        // shown.
        mElapsedWhileEnabled = 0;

        RangeIndicatorProjector.gameObject.SetActive(false);
        AerialRangeIndicatorObject.SetActive(false);

        for (int i = 0; i < PlacementLinks.Length; ++i)
        {
            CPlacementLink link = PlacementLinks[i];

            if(link.HoloRenderers == null || link.HoloRenderers.Length == 0)
            { 
                // Passing true includes renderers on inactive children; the list is gathered only
                // while it is empty.
                link.HoloRenderers = link.HoloObject.GetComponentsInChildren<Renderer>(true);
            }
        }

        mAerialMaterialPropertyID = Shader.PropertyToID("_TintColor");
    }

    private void OnDisable()
    {
        TowerInfoObject.SetActive(false);
    }

    void Update()
    {
        mElapsedWhileEnabled += SimTime.deltaRealtime;

        // With no tower selected nothing changes, so the visuals keep their last state.
        if (UIHUDController.Instance.GetSelectedTowerProto() != null)
        {
            CUnitProto towerUnitProto = UIHUDController.Instance.GetSelectedTowerProto() as CUnitProto;

            eTowerType towerType = towerUnitProto.TowerType;
            bool canAfford = CGame.Instance.Player.CanAfford(towerUnitProto.Cost as CCostCurrencyProto);

            for (int i = 0; i < PlacementLinks.Length; ++i)
            {
                CPlacementLink link = PlacementLinks[i];
                
                // Every link whose type does not match is hidden, so only the selected type's
                // hologram shows.
                bool activeLink = link.TowerType == towerType;
                link.HoloObject.SetActive(activeLink);

                // Set Material
                if (activeLink)
                {
                    if (link.HoloRenderers != null)
                    {
                        // Switch holo material based on whether can afford
                        for (int j = 0; j < link.HoloRenderers.Length; ++j)
                        {
                            link.HoloRenderers[j].sharedMaterial = canAfford ? MatHoloStandard : MatHoloCannotAfford;
                        }
                    }

                    // Only show info after a delay once you enter in placement mode
                    bool showInfoWithDelay = mElapsedWhileEnabled >= ShowInfoDelay;

                    // With ShowInfoDelay 1, the panel stays hidden for the first second of
                    // accumulated SimTime.deltaRealtime after enabling.
                    if (showInfoWithDelay)
                    {
                        if (!TowerInfoObject.activeSelf)
                        {
                            TowerInfoObject.SetActive(true);
                        }

                        TowerNameText.text = towerUnitProto.GetDisplayName();
                        TowerCostText.text = towerUnitProto.Cost.GetAmount().ToString();
                        GamepadHelpObject.SetActive(canAfford);

                        TowerNameText.transform.localPosition = mDefaultNameTextPosition;
                        TowerCostText.color = canAfford ? mDefaultCostTextColor : Color.red;
                    }
                    else
                    {
                        TowerInfoObject.SetActive(false);
                    }
                }
            }

            // The same base range sets the aerial indicator's uniform scale and the projector's
            // orthographic size, so a range of 8 gives a scale of 8 and a size of 8.
            SetRange(towerUnitProto.StatElementProto.GetStatProtoBaseValue(typeof(CStatRangeProto)));

            if (towerType == eTowerType.AntiAir)
            {
                AerialRangeIndicatorObject.SetActive(true);
                AerialRangeIndicatorRenderer.material.SetVector(mAerialMaterialPropertyID, canAfford? AerialRangeIndicatorColor.ToVector4() : AerialRangeIndicatorColorCannotAfford.ToVector4());

                // Transform.Rotate takes degrees, so the speed is degrees per unit of
                // SimTime.deltaRealtime.
                AerialRangeIndicatorObject.transform.Rotate(Vector3.up, SimTime.deltaRealtime * RangeIndicatorRotationSpeed);

                RangeIndicatorProjector.gameObject.SetActive(false);
            }
            else
            {
                RangeIndicatorProjector.gameObject.SetActive(true);
                RangeIndicatorProjector.material = canAfford ? RangeIndicatorMaterial : RangeIndicatorMaterialCannotAfford;
                RangeIndicatorProjector.transform.Rotate(Vector3.up, SimTime.deltaRealtime * RangeIndicatorRotationSpeed);

                AerialRangeIndicatorObject.SetActive(false);
            }
        }
    }

    private void SetRange(float range)
    {
        AerialRangeIndicatorObject.transform.localScale = range * Vector3.one;

        RangeIndicatorProjector.orthographicSize = range;
    }
}
