/*
 * Configures a combat ability; a NumTicks of zero or less applies combat once when execution
 * starts.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class CAbilityCombatProto : CAbilityProto
{
    public CAbilityCombatProto()
    {
        
    }

    public int NumTicks { get; set; }


    #region New Ability Proto System
    public override CAbility Create(CAbilityElement ownerElement)
    {
        return new CAbilityCombat(this, ownerElement);
    }
    #endregion
}
