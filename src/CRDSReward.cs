/*
 * RDS entry that carries a reward proto as its payload.
 */
using System;

[Serializable]
public class CRDSReward : CRDSSerializableObject
{
    public CRDSReward()
    {
    }

    public CRewardProto RewardProto
    {
        get;
        set;
    }
}
