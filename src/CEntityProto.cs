/*
 * Describes one kind of entity as data read from XML: its prefab names, cost, loot table, stat,
 * ability and progression element protos, flags, prefab mappings, and movement and lifespan
 * settings. Create turns the description into a live entity, and subclasses override it to return
 * their own entity type. Preload pulls the referenced prefabs, loot table and element protos into
 * the resource cache ahead of use, and the two lookup helpers answer simple questions from the
 * same data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// The XmlInclude attributes let the serializer read and write the player, unit and projectile
/// subclasses where a CEntityProto is expected.
/// </summary>
[Serializable]
[XmlInclude(typeof(CPlayerProto))]
[XmlInclude(typeof(CUnitProto))]
[XmlInclude(typeof(CProjectileProto))]
public class CEntityProto : CProtoData
{
    public CEntityProto()
    {
        StatElementProto        = new CStatElementProto();
        AbilityElementProto     = new CAbilityElementProto();
        EntityFlags             = new List<eEntityFlag>();
        PrefabMappings          = new List<CPrefabMapping>();
        // An infinite threshold is the default. Cost, ProgressionElementProto and
        // AttachEntityInfos are not set here and stay null unless the data supplies them.
        TurningDecelerationThreshold = Mathf.Infinity;
        ReachedGoalPrefabName   = "Prefabs/UI/UI flyout - creep reached goal";
    }
    
    public string PrefabName                                        { get; set; }
    public string BirthPrefabName                                   { get; set; }
    public string DeathPrefabName                                   { get; set; }
    public string LandedPrefabName                                  { get; set; }

    public string LargeExplosionPrefabName                          { get; set; }
    public string UIVisualPrefabName                                { get; set; }
    public string UIVisualPrefabNameUnseen                          { get; set; }
    public string ReachedGoalPrefabName                             { get; set; }

    public CCostProto               Cost                            { get; set; }

    public string                   LootTable                       { get; set; }

    [XmlElement("StatElement")]
    public CStatElementProto        StatElementProto                { get; set; }

    [XmlElement("AbilityElement")]
    public CAbilityElementProto     AbilityElementProto             { get; set; }

    [XmlElement("ProgressionElement")]
    public CProgressionElementProto ProgressionElementProto         { get; set; }

    [XmlArrayItem("Flag")]
    public List<eEntityFlag>        EntityFlags                     { get; set; }

    [XmlArrayItem("Mapping")]
    public List<CPrefabMapping>     PrefabMappings                  { get; set; }

    public eEntityType              EntityType                      { get; set; }

    public eEntityMoveType          MoveType                        { get; set; }

    public float                    Lifespan                        { get; set; }

    public Vector3                  DummyImpact                     { get; set; }
    public Vector3                  DummyAttach                     { get; set; }
    [XmlElement("AttachEntity")]
    public List<CAttachEntityInfo>  AttachEntityInfos               { get; set; }

    public float                    TurningDecelerationThreshold    { get; set; }
    public float                    TurningDecelerationRate         { get; set; }

    public virtual CEntity          Create()
    {
        return new CEntity(this);
    }

    /// <summary>
    /// Only the first listed ability counts as the primary one. Its name is looked up in the game
    /// database and that proto's Cooldown is returned. A missing element, an empty list or an
    /// unknown name logs a warning and gives 0.
    /// </summary>
    public virtual float CalculatePrimaryAbilityCooldown()
    {
        if (AbilityElementProto == null)
        {
            CLog.Warn("no ability element on {0}", GetDisplayName());
            return 0;
        }
        if (AbilityElementProto.Abilities == null || AbilityElementProto.Abilities.Count == 0)
        {
            CLog.Warn("no abilities found for {0}", GetDisplayName());
            return 0;
        }
        CAbilityProto proto = CGame.GameDB.GetProto<CAbilityProto>(AbilityElementProto.Abilities[0].AbilityName);
        if (proto == null)
        {
            CLog.Warn("no ability proto found for {0}", AbilityElementProto.Abilities[0].AbilityName);
            return 0;
        }
        return proto.Cooldown;
    }

    /// <summary>
    /// Returns the PrefabName of the first mapping whose Name equals the given mapping string, or
    /// null when there is no match.
    /// </summary>
    public virtual string            GetPrefabNameForMapping(string mapping)
    {
        if (PrefabMappings.Count == 0)
        {
            return null;
        }
        for (int i = 0; i < PrefabMappings.Count; ++i)
        {
            if (PrefabMappings[i].Name.CompareTo(mapping) == 0)
            {
                return PrefabMappings[i].PrefabName;
            }
        }

        return null;
    }

    /// <summary>
    /// Loads each named prefab through the resource cache, then asks the loot table and each
    /// element proto that is present to preload its own resources.
    /// </summary>
    public override void Preload()
    {
        CResourceCache.Load(PrefabName);
        CResourceCache.Load(BirthPrefabName);
        CResourceCache.Load(DeathPrefabName);
        CResourceCache.Load(LandedPrefabName);
        CResourceCache.Load(ReachedGoalPrefabName);

        for (int i = 0; i < PrefabMappings.Count; ++i)
        {
            CResourceCache.Load(PrefabMappings[i].PrefabName);
        }

        // The loot table is found by name in the game database. A name with no matching proto is
        // skipped.
        CLootTableProto loot = CGame.GameDB.GetProto<CLootTableProto>(LootTable);
        if (loot != null)
        {
            loot.Preload();
        }

        if (AbilityElementProto != null)
        {
            AbilityElementProto.Preload();
        }

        if (StatElementProto != null)
        {
            StatElementProto.Preload();
        }

        if (ProgressionElementProto != null)
        {
            ProgressionElementProto.Preload();
        }
    }
}
