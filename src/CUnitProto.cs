/*
 * Data for creeps and towers: tower type, the health a creep takes from the player on reaching the
 * goal (1 by default), and extra description texts. Create builds a CUnit.
 */
using UnityEngine;
using System.Xml.Serialization;

public class CUnitProto : CEntityProto
{
    public CUnitProto()
    {
        PlayerDamage            = 1;
    }
    
    public eTowerType           TowerType                   { get; set; }

    public int                  PlayerDamage                { get; set; }

    public string               DescriptionLevel2           { get; set; }
    public string               DescriptionLevel3           { get; set; }

    public override CEntity     Create()
    {
        return new CUnit(this);
    }
}
