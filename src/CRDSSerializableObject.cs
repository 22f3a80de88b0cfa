using System;
using System.Xml.Serialization;
using rds;

/// <summary>
/// XML-serializable entry of an rds table (loot and waves). Enabled with weight 1 unless the data
/// says otherwise.
/// </summary>
[Serializable]
[XmlInclude(typeof(CRDSEntity))]
[XmlInclude(typeof(CRDSReward))]
[XmlInclude(typeof(CRDSNullValue))]
[XmlInclude(typeof(CRDSSerializableTable))]
[XmlInclude(typeof(CRDSWave))]
public abstract class CRDSSerializableObject : IRDSObject
{
    protected CRDSSerializableObject()
    {
        Probability = 1.0;
        Enabled = true;
    }

    [XmlAttribute]
    public double Probability { get; set; }
    [XmlAttribute]
    public bool Unique { get; set; }
    [XmlAttribute]
    public bool Always { get; set; }
    [XmlAttribute]
    public bool Enabled { get; set; }
}
