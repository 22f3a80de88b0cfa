/*
 * XML-serializable RDS table. Items hold its entries, and on every read Result builds a new
 * RDSTable from them plus this object's Count, Probability, Unique, Always and Enabled. XmlInclude
 * lets CRDSWave elements deserialize through this type.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using rds;

[Serializable]
[XmlInclude(typeof(CRDSWave))]
public class CRDSSerializableTable : CRDSSerializableObject, IRDSObject, IRDSTable
{
    public CRDSSerializableTable()
    {
        // Count stays 1 when the XML leaves out the attribute.
        Count = 1;
        Items = new List<CRDSSerializableObject>();
    }

    [XmlAttribute]
    public int Count
    {
        get;
        set;
    }

    [XmlIgnore]
    public IEnumerable<IRDSObject> Contents
    {
        get
        {
            List<IRDSObject> objects = new List<IRDSObject>();
            for (int i = 0; i < Items.Count; ++i)
            {
                objects.Add(Items[i]);
            }
            return objects;
        }
    }

    [XmlIgnore]
    public IEnumerable<IRDSObject> Result
    {
        get
        {
            RDSTable table = new RDSTable(Contents, Count, Probability, Unique, Always, Enabled);
            return table.Result;
        }
    }

    [XmlElement("Item")]
    public List<CRDSSerializableObject> Items
    {
        get;
        set;
    }
}
