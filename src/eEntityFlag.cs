/// <summary>
/// Entity flags as plain sequential values 0 to 9, not bit masks, so Boss is 0.
/// </summary>
public enum eEntityFlag
{
    Boss,
    DetachChildrenOnDeath,
    ExplodeOnDeath,
    Immortal,
    PersistRestart,
    PersistSceneTransition,
    ShieldedAttached,
    TargetedForHacking,
    Untargetable,
    UntargetableByVRPowers
}
