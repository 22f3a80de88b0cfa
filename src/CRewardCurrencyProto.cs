/*
 * Reward proto that adds its Reward currency amount to a player; a null player is ignored.
 */
using System;
using System.Xml.Serialization;

using UnityEngine;

[Serializable]
public class CRewardCurrencyProto : CRewardProto
{
    public CCurrency Reward
    {
        get;
        set;
    }

	public CRewardCurrencyProto () 
	{
	}

    public override void Apply(CPlayer player)
    {
        if (player == null) {return;}

        player.AddCurrencyAmount(Reward);
    }
}
