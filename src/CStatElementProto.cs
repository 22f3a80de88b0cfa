/*
 * XML-serializable list of stat protos, each read from a Stat element, which creates the runtime
 * stat element. It can also read a base value without creating any stats.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
public class CStatElementProto : CElementProto
{
    public CStatElementProto()
    {
        Stats = new List<CStatProto>();
    }

    [XmlElement("Stat")]
    public List<CStatProto> Stats { get; set; }

    public override CElement Create(CEntity owner)
    {
        return new CStatElement(this, owner);
    }

    public float GetStatProtoBaseValue(Type statProtoType)
    {
        for (int i = 0; i < Stats.Count; ++i)
        {
            if (Stats[i].GetType() == statProtoType)
            {
                // Only the first proto of exactly this type counts; if none matches, the result is
                // 0.
                return Stats[i].BaseValue;
            }
        }
        return 0f;
    }
}
