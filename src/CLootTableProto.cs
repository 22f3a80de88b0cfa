using UnityEngine;

using System.Xml.Serialization;

public class CLootTableProto : CProtoData
{
    public CRDSSerializableTable RewardTable
    {
        get;
        set;
    }

    public string FXPrefab
    {
        get;
        set;
    }

	public CLootTableProto () 
	{
	}

    public override void Preload()
    {
        CResourceCache.Load(FXPrefab);
        base.Preload();
    }

    public CCurrency GenerateFirstCurrencyReward()
    {
         var table = this.RewardTable.Result;
         foreach (var ITEM in table)
         {
             if ((ITEM as CRDSReward) != null && (ITEM as CRDSReward).RewardProto is CRewardCurrencyProto)
             {
                 return ((ITEM as CRDSReward).RewardProto as CRewardCurrencyProto).Reward;
             }
         }
         return null;
    }

}
