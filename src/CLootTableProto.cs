/*
 * Loot table proto holding a reward table and an FX prefab name; preloading puts the prefab into
 * the resource cache before the base preload.
 */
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
         // Returns the CCurrency of the first CRDSReward in Result whose reward is a currency
         // proto, or null when there is none.
         var results = this.RewardTable.Result;
         foreach (var item in results)
         {
             if ((item as CRDSReward) != null && (item as CRDSReward).RewardProto is CRewardCurrencyProto)
             {
                 return ((item as CRDSReward).RewardProto as CRewardCurrencyProto).Reward;
             }
         }
         return null;
    }

}
