/*
 * Serializable settings that control how a finder picks targets. The constructor's defaults mean
 * full range, no count limit, no conditions, nearest-first sorting and any move type. Create
 * returns the finder matching this prototype's class. Subclasses must appear in XmlInclude to be
 * read from XML.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
[XmlInclude(typeof(CTargetFinderCurrentProto))]
[XmlInclude(typeof(CTargetFinderLineProto))]
[XmlInclude(typeof(CTargetFinderOwnerProto))]
public class CTargetFinderProto : CProtoData
{
    public CTargetFinderProto()
    {
        RangeMultiplier = 1f;
        MaxCount = 0;
        Conditions = new List<CConditionProto>();
        SortMode = eTargetSortMode.Nearest;
        ValidTargetMoveTypes = new List<eEntityMoveType>();
    }

    [XmlAttribute]
    public bool Focus { get; set; }
    public float RangeMultiplier { get; set; }
    public int MaxCount { get; set; }

    [XmlArrayItem("Condition")]
    public List<CConditionProto> Conditions { get; set; }

    public eTargetSortMode SortMode { get; set; }

    [XmlElement("ValidTargetMoveType")]
    public List<eEntityMoveType> ValidTargetMoveTypes { get; set; }

    public virtual CTargetFinder Create(ISimTargeter requester)
    {
        return new CTargetFinder(this, requester);
    }
}
