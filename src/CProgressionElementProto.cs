using System;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// XML ProgressionElement. The medal numbers are read from the Player's, the upgrade levels from a
/// tower's.
/// </summary>
[Serializable]
public class CProgressionElementProto : CElementProto
{
    public CProgressionElementProto()
    {
        UpgradeLevels = new List<CUpgradeLevelProto>();
    }

    /// <summary>
    /// Most health a won map may cost for Silver. No health lost gives Gold, more than this Bronze.
    /// </summary>
    public float SilverHealthDeficit { get; set; }

    public uint BronzeCreditBonus { get; set; }
    public uint SilverCreditBonus { get; set; }
    public uint GoldCreditBonus { get; set; }

    /// <summary>
    /// The levels after the first: entry 0 is level 2.
    /// </summary>
    [XmlArrayItem("Level")]
    public List<CUpgradeLevelProto> UpgradeLevels { get; set; }

    public override CElement Create(CEntity owner)
    {
        return new CProgressionElement(this, owner);
    }
}
