using System.Collections.Generic;

/// <summary>
/// The player's profile (map unlocks, medals, endless records, what the hub has shown) or a
/// tower's upgrades. Map records are made on first use, so every map of the game DB has one.
/// </summary>
public class CProgressionElement : CElement
{
    private CProgressionElementProto mProto;
    private Dictionary<string, CMapProgress> mMapProgress = new Dictionary<string, CMapProgress>();

    public CProgressionElement(CProgressionElementProto proto, CEntity owner) : base(owner)
    {
        mProto = proto;
        UpgradeLevel = 1;
    }

    public bool SawGameWinPanel { get; set; }

    public uint UpgradeLevel { get; protected set; }

    /// <summary>
    /// Null only for a name that is no map of the game DB.
    /// </summary>
    public CMapProgress GetMapProgress(string mapName)
    {
        CMapProgress progress;
        if (mMapProgress.TryGetValue(mapName, out progress))
        {
            return progress;
        }

        if (!CGame.GameDB.MapProtos.ContainsKey(mapName))
        {
            return null;
        }

        progress = new CMapProgress();
        progress.Unlocked = !IsUnlockedByAnyMap(mapName);
        mMapProgress.Add(mapName, progress);
        return progress;
    }

    private static bool IsUnlockedByAnyMap(string mapName)
    {
        foreach (CMapProto map in CGame.GameDB.MapProtos.Values)
        {
            if (map.UnlockMaps.Contains(mapName))
            {
                return true;
            }
        }
        return false;
    }

    public bool IsMapUnlocked(string mapName)
    {
        CMapProgress progress = GetMapProgress(mapName);
        return progress != null && progress.Unlocked;
    }

    public void UnlockMap(string mapName)
    {
        CMapProgress progress = GetMapProgress(mapName);
        if (progress != null)
        {
            progress.Unlocked = true;
        }
    }

    /// <summary>
    /// Walks the maps from the ones unlocked from the start through the maps each unlocked map
    /// unlocks, and returns the last unlocked one reached.
    /// </summary>
    public string GetHighestUnlockedMapName()
    {
        List<string> order = new List<string>();
        foreach (CMapProto map in CGame.GameDB.MapProtos.Values)
        {
            if (!IsUnlockedByAnyMap(map.Name))
            {
                order.Add(map.Name);
            }
        }

        string highest = null;
        for (int i = 0; i < order.Count; ++i)
        {
            if (!IsMapUnlocked(order[i]))
            {
                continue;
            }

            highest = order[i];
            List<string> unlocks = CGame.GameDB.MapProtos[order[i]].UnlockMaps;
            for (int j = 0; j < unlocks.Count; ++j)
            {
                if (!order.Contains(unlocks[j]))
                {
                    order.Add(unlocks[j]);
                }
            }
        }
        return highest;
    }

    public bool WonTheGame()
    {
        foreach (CMapProto map in CGame.GameDB.MapProtos.Values)
        {
            if (map.MapFlags.Contains(eMapFlag.WinGame) && GetMapProgress(map.Name).Medal != eMedal.None)
            {
                return true;
            }
        }
        return false;
    }

    public bool HasSeenTowerProto(string protoName)
    {
        foreach (CMapProto map in CGame.GameDB.MapProtos.Values)
        {
            if (map.TowerProtos.Contains(protoName) && IsMapUnlocked(map.Name))
            {
                return true;
            }
        }
        return false;
    }

    public bool HasSeenVehicleProto(string protoName)
    {
        foreach (CMapProto map in CGame.GameDB.MapProtos.Values)
        {
            if (map.NewVehicleProtos.Contains(protoName) && IsMapUnlocked(map.Name))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A won map always earns at least Bronze. A better medal than the map had replays the hub's
    /// medal sequence.
    /// </summary>
    public void GrantMedal(string mapName, float healthDeficit)
    {
        eMedal medal = eMedal.Bronze;
        if (healthDeficit <= 0f)
        {
            medal = eMedal.Gold;
        }
        else if (healthDeficit <= mProto.SilverHealthDeficit)
        {
            medal = eMedal.Silver;
        }

        CMapProgress progress = GetMapProgress(mapName);
        bool newlyAwarded = medal > progress.Medal;
        if (newlyAwarded)
        {
            progress.Medal = medal;
            progress.SawMedalHubVisuals = false;
        }

        CGame.Instance.SaveProfile();
        UIHUDController.Instance.OnMedalAwarded(medal, newlyAwarded);
    }

    public CCurrency GetTotalMedalCurrencyBonus()
    {
        uint bonus = 0;
        foreach (CMapProgress progress in mMapProgress.Values)
        {
            switch (progress.Medal)
            {
                case eMedal.Bronze:
                    bonus += mProto.BronzeCreditBonus;
                    break;
                case eMedal.Silver:
                    bonus += mProto.SilverCreditBonus;
                    break;
                case eMedal.Gold:
                    bonus += mProto.GoldCreditBonus;
                    break;
            }
        }
        return new CCurrency(eCurrencyType.Credits, bonus);
    }

    /// <summary>
    /// The score of an endless run is the number of enemies it defeated.
    /// </summary>
    public void OnEndlessMapCompleted(CMap map)
    {
        int score = map.NumEnemiesDefeated();

        CMapProgress progress = GetMapProgress(map.Proto.Name);
        bool newRecord = score > progress.HighestEndlessScore;
        if (newRecord)
        {
            progress.HighestEndlessScore = score;
        }

        CGame.Instance.SaveProfile();
        UIHUDController.Instance.OnEndlessCompleted(score, newRecord);
    }

    public CCostCurrencyProto GetUpgradeCost()
    {
        if (!HasUpgradesRemaining())
        {
            return null;
        }
        return mProto.UpgradeLevels[(int)UpgradeLevel - 1].Cost;
    }

    public bool HasUpgradesRemaining()
    {
        return (int)UpgradeLevel - 1 < mProto.UpgradeLevels.Count;
    }

    /// <summary>
    /// Moves to the next level and sets its stats on the owner; the caller pays for it.
    /// </summary>
    public bool Upgrade()
    {
        if (!HasUpgradesRemaining())
        {
            return false;
        }

        List<CStatProto> levelStats = mProto.UpgradeLevels[(int)UpgradeLevel - 1].Stats;
        List<CStat> stats = OwnerEntity.StatElement.Stats;
        for (int i = 0; i < levelStats.Count; ++i)
        {
            for (int j = 0; j < stats.Count; ++j)
            {
                if (stats[j].Proto.GetType() == levelStats[i].GetType())
                {
                    stats[j].SetBaseValue(levelStats[i].BaseValue);
                    stats[j].SetValue(levelStats[i].BaseValue);
                }
            }
        }

        ++UpgradeLevel;
        return true;
    }

    public uint GetCostOfCurrentUpgrades()
    {
        uint cost = 0;
        for (int i = 0; i < (int)UpgradeLevel - 1; ++i)
        {
            cost += mProto.UpgradeLevels[i].Cost.GetAmount();
        }
        return cost;
    }

    public void Save(ES2Writer writer)
    {
        writer.Write(mMapProgress.Count);
        foreach (KeyValuePair<string, CMapProgress> entry in mMapProgress)
        {
            writer.Write(entry.Key);
            writer.Write(entry.Value.Unlocked);
            writer.Write((int)entry.Value.Medal);
            writer.Write(entry.Value.HighestEndlessScore);
            writer.Write(entry.Value.SawMedalHubVisuals);
            writer.Write(entry.Value.SawUnlockMapHubVisuals);
        }
        writer.Write(SawGameWinPanel);
    }

    /// <summary>
    /// Versions 2 to 4 share one layout. Records of maps no longer in the game DB are skipped, and
    /// a saved lock never re-locks a map the data now unlocks from the start.
    /// </summary>
    public void Load(ES2Reader reader, int version)
    {
        int count = reader.Read<int>();
        for (int i = 0; i < count; ++i)
        {
            string mapName = reader.Read<string>();
            bool unlocked = reader.Read<bool>();
            eMedal medal = (eMedal)reader.Read<int>();
            int highestEndlessScore = reader.Read<int>();
            bool sawMedalHubVisuals = reader.Read<bool>();
            bool sawUnlockMapHubVisuals = reader.Read<bool>();

            CMapProgress progress = GetMapProgress(mapName);
            if (progress == null)
            {
                continue;
            }

            progress.Unlocked |= unlocked;
            progress.Medal = medal;
            progress.HighestEndlessScore = highestEndlessScore;
            progress.SawMedalHubVisuals = sawMedalHubVisuals;
            progress.SawUnlockMapHubVisuals = sawUnlockMapHubVisuals;
        }
        SawGameWinPanel = reader.Read<bool>();
    }
}
