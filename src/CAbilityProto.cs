/*
 * Defines the XML-loaded data shared by all abilities: timing, targeting and flag settings, target
 * finders, and lists of sounds and effects keyed by ability state and phase. The XmlInclude list
 * lets the serializer read the derived proto types named there, and each proto builds its runtime
 * ability through Create. Sound and effect lookups must match state and phase exactly, and Preload
 * loads every effect resource ahead of use.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
[XmlInclude(typeof(CAbilityCombatProto))]
[XmlInclude(typeof(CAbilityAdjustStatProto))]
[XmlInclude(typeof(CAbilityFireProjectileProto))]
[XmlInclude(typeof(CAbilityThrowProto))]
[XmlInclude(typeof(CAbilityStunProto))]
[XmlInclude(typeof(CAbilityVRPowerProto))]
[XmlInclude(typeof(CAbilityVRPowerMassTransitProto))]
[XmlInclude(typeof(CAbilityVRPowerBombardProto))]
[XmlInclude(typeof(CAbilityFireBeamProto))]
[XmlInclude(typeof(CAbilityHackedDebuffProto))]
[XmlInclude(typeof(CAbilityHackCreepProto))]
[XmlInclude(typeof(CAbilityMoveIdleHoverProto))]
public class CAbilityProto : CProtoData
{
    /// <summary>
    /// Reused buffer that GetSoundInfos returns.
    /// </summary>
    private List<CAbilitySoundInfo> mSoundInfoScratchpad = new List<CAbilitySoundInfo>();

    public CAbilityProto()
    {
        // The finder, sound and effect lists start empty rather than null, so the lookup loops can
        // run when the XML omits them.
        StatElementProto = new CStatElementProto();
        TargetFinders = new List<CTargetFinderProto>();
        AbilitySounds = new List<CAbilitySoundInfo>();
        AbilityEffects = new List<CAbilityFXInfo>();
    }

    public bool Exclusive { get; set; }
    public int Priority { get; set; }
    public float Cooldown { get; set; }
    public float CastTime { get; set; }
    public float Duration { get; set; }
    public bool Auto { get; set; }
    public float InitialCooldown { get; set; }
    public bool RequiresTarget { get; set; }
    public bool MustFaceTarget { get; set; }
    public int MaxIterations { get; set; }
    public bool SuppressDamageEffects { get; set; }
    public bool MakesOwnerUntargetable {get; set; }
    [XmlElement("StatElement")]
    public CStatElementProto StatElementProto { get; set; }
    [XmlArray("TargetFinders"), XmlArrayItem("Target")]
    public List<CTargetFinderProto> TargetFinders { get; set; }
    [XmlArray("AbilitySounds"), XmlArrayItem("Sound")]
    public List<CAbilitySoundInfo> AbilitySounds { get; set; }
    [XmlArray("AbilityEffects"), XmlArrayItem("Effect")]
    public List<CAbilityFXInfo> AbilityEffects { get; set; }
    [XmlArray("AbilityFlags"), XmlArrayItem("Flag")]
    public List<eAbilityFlag> AbilityFlags { get; set; }
    public eAbilityType AbilityType { get; set; }

    /// <summary>
    /// The base creates a plain CAbility; derived protos override this to return their own ability
    /// type.
    /// </summary>
    public virtual CAbility Create(CAbilityElement owner)
    {
        return new CAbility(this, owner);
    }

    public List<CAbilitySoundInfo> GetSoundInfos(eAbilityState state, eAbilityStatePhase phase)
    {
        // The same list instance is returned on every call and cleared on the next one, so callers
        // must use the result before asking again.
        mSoundInfoScratchpad.Clear();

        for (int index = 0; index < AbilitySounds.Count; index++)
        {
            if (AbilitySounds[index].AbilityState == state && AbilitySounds[index].StatePhase == phase)
            {
                mSoundInfoScratchpad.Add(AbilitySounds[index]);
            }
        }

        return mSoundInfoScratchpad;
    }

    public CAbilityFXInfo GetEffectInfo(eAbilityState state, eAbilityStatePhase phase)
    {
        // Only the first effect matching both state and phase is returned, and null when none
        // match.
        for (int index = 0; index < AbilityEffects.Count; index++)
        {
            if (AbilityEffects[index].AbilityState == state && AbilityEffects[index].StatePhase == phase)
            {
                return AbilityEffects[index];
            }
        }

        return null;
    }

    /// <summary>
    /// Gives null both when no effect matches and when the matching effect has no name.
    /// </summary>
    public string GetEffectName(eAbilityState state, eAbilityStatePhase phase)
    {
        CAbilityFXInfo foundInfo = GetEffectInfo(state, phase);

        if (foundInfo != null)
        {
            return foundInfo.EffectName;
        }
        
        return null;
    }

    public override void Preload()
    {
        // Preload our effects.
        for (int index = 0; index < AbilityEffects.Count; index++)
        {
            // Every configured effect is loaded by name, whatever its state or phase.
            CResourceCache.Load(AbilityEffects[index].EffectName);
        }
    }
}

[Serializable]
public class CAbilitySoundInfo
{
    public CAbilitySoundInfo() { }

    /// <summary>
    /// State and phase are XML attributes, and the sound name is the element text.
    /// </summary>
    [XmlAttribute("State")]
    public eAbilityState AbilityState { get; set; }
    [XmlAttribute("Phase")]
    public eAbilityStatePhase StatePhase { get; set; }
    [XmlText]
    public string SoundName { get; set; }
}

[Serializable]
public class CAbilityFXInfo
{
    public CAbilityFXInfo() { }

    // The state to play on
    [XmlAttribute("State")]
    public eAbilityState AbilityState {get; set; }
    // The phase of the state we're in: beginning, running, or ending.
    [XmlAttribute("Phase")]
    public eAbilityStatePhase StatePhase { get; set; }
    // The name of the resource to play.
    [XmlText]
    public string EffectName { get; set; }
    // Do we spawn relative to our ability owner or detached from him (stays where it was spawned)
    [XmlAttribute("SpawnDetached")]
    public bool SpawnDetached { get; set; }
    // Do we use the ability owner's current launch point for spawning?
    [XmlAttribute("UseLaunchPoint")]
    public bool UseLaunchPoint { get; set; }
    [XmlAttribute("PrefabMapping")]
    public string PrefabMapping { get; set; }
}
