/*
 * Abstract reward base; XmlInclude lets serialized rewards be CRewardCurrencyProto.
 */
using System;
using System.Xml.Serialization;

using UnityEngine;

[Serializable]
[XmlInclude(typeof(CRewardCurrencyProto))]
public abstract class CRewardProto : CProtoData
{
    public abstract void Apply(CPlayer player);
}
