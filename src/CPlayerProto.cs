/*
 * Player entity data: Create builds a CPlayer, and Preload also loads the "DroneHacker" entity
 * proto before the shared entity assets.
 */
using UnityEngine;
using System.Xml.Serialization;

public class CPlayerProto : CEntityProto
{
    public CPlayerProto()
    {
    }

    public CCurrency    StartingCurrency    { get; set; }

    public override CEntity Create()
    {
        return new CPlayer(this);
    }

    public override void Preload()
    {
        CGame.GameDB.PreloadProtoData<CEntityProto>("DroneHacker");

        base.Preload();
    }
}
