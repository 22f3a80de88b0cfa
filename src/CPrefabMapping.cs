/*
 * XML-serializable pair, read from attributes, mapping a name to a prefab name.
 */
using System;
using System.Xml.Serialization;

[Serializable]
public class CPrefabMapping
{
    public CPrefabMapping() { }

    [XmlAttribute]
    public string Name { get; set; }
    [XmlAttribute]
    public string PrefabName { get; set; }
}
