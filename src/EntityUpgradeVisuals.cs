/*
 * Activates only the objects of tiers whose Level equals the requested level and hides all the
 * others; each enable resets the visuals to level 1.
 */
using UnityEngine;

[System.Serializable]
public class UpgradeTier
{
    [Range(0, 3)]
    public int Level;
    public GameObject[] Objects;
}

public class EntityUpgradeVisuals : MonoBehaviour
{
    public UpgradeTier[] UpgradeTiers;

    private void OnEnable()
    {
        SetLevel(1);
    }

    public void SetLevel(uint level)
    {
        for (int i = 0; i < UpgradeTiers.Length; ++i)
        {
            UpgradeTier tier = UpgradeTiers[i];

            if (tier.Objects == null)
            {
                continue;
            }

            // Several tiers may share a level, and all of them are shown together.
            bool enabled = (level == tier.Level);

            for (int ii = 0; ii < tier.Objects.Length; ++ii)
            {
                tier.Objects[ii].SetActive(enabled);
            }
        }
    }
}
