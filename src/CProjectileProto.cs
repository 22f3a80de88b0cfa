/*
 * Settings for projectiles: impact damage, ground collision, self-propulsion, velocity
 * orientation, and the abilities, prefab and sound used on impact. Create builds a CProjectile,
 * and Preload adds the impact prefab to the base entity assets.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class CProjectileProto : CEntityProto
{
    public CProjectileProto() : base()
    {
        // Orienting along velocity is on by default. The other flags default to false, and
        // ImpactAbilities stays null unless the data supplies it.
        OrientWithVelocity  = true;
    }

    public bool                         DealImpactDamage                { get; set; }
    public bool                         CollideWithGround               { get; set; }
    public bool                         SelfPropelled                   { get; set; }
    public bool                         OrientWithVelocity              { get; set; }

    [XmlArrayItem("AbilitySpec")]
    public List<CAbilitySpec>           ImpactAbilities                 { get; set; }

    public string                       ImpactPrefabName                { get; set; }
    public string                       ImpactSoundName                 { get; set; }

    public override CEntity             Create()
    {
        return new CProjectile(this);
    }

    public override void                Preload()
    {
        CResourceCache.Load(ImpactPrefabName);

        base.Preload();
    }
}
