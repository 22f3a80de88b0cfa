/// <summary>
/// Saved progress of one map, kept by CProgressionElement under the map proto's name.
/// </summary>
public class CMapProgress
{
    public bool Unlocked { get; set; }

    /// <summary>
    /// Best medal ever earned on the map; None until it is won.
    /// </summary>
    public eMedal Medal { get; set; }

    public int HighestEndlessScore { get; set; }

    public bool SawMedalHubVisuals { get; set; }

    public bool SawUnlockMapHubVisuals { get; set; }
}
