using System;
using System.Xml.Serialization;

/// <summary>
/// A child entity spawned attached to its parent at the parent's attach transform AttachIndex.
/// </summary>
[Serializable]
public class CAttachEntityInfo
{
    public CAttachEntityInfo() { }

    [XmlAttribute]
    public string ProtoName { get; set; }
    [XmlAttribute]
    public int AttachIndex { get; set; }
}
