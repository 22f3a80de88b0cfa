using System;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// One tower upgrade level: its price and the stat values it sets on the tower.
/// </summary>
[Serializable]
public class CUpgradeLevelProto
{
    public CUpgradeLevelProto()
    {
        Stats = new List<CStatProto>();
    }

    public CCostCurrencyProto Cost { get; set; }

    [XmlElement("Stat")]
    public List<CStatProto> Stats { get; set; }
}
