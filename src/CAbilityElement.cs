/*
 * Builds an entity's abilities from its proto by looking each name up in the game database,
 * activates them by name and answers queries about the ones running. ActivateAbility reuses a
 * matching ability already in the list and creates one only when none exists, so repeated
 * activations share one instance. The cancel and query methods scan the whole list in order.
 */
using System.Collections.Generic;

/// <summary>
/// The abilities of one entity. A CAbility registers itself here from its constructor; the
/// element ticks them and drops those flagged Destroy.
/// </summary>
public class CAbilityElement : CElement
{
    public CAbilityElement(CAbilityElementProto proto, CEntity owner) : base(owner)
    {
        // Created before any Create call, because each new ability adds itself to this list from
        // its constructor.
        Abilities = new List<CAbility>();
        // A null proto or a null spec list leaves the entity with no abilities.
        if (proto == null || proto.Abilities == null)
        {
            return;
        }
        for (int i = 0; i < proto.Abilities.Count; ++i)
        {
            CAbilityProto abilityProto = CGame.GameDB.GetProto<CAbilityProto>(proto.Abilities[i].AbilityName);
            // An unknown name is logged and skipped; the remaining specs are still created.
            if (abilityProto == null)
            {
                CLog.Error("no ability proto {0} for {1}", proto.Abilities[i].AbilityName, owner.GetProto());
                continue;
            }
            abilityProto.Create(this);
        }
    }

    public List<CAbility> Abilities { get; private set; }

    public void AddAbility(CAbility ability)
    {
        Abilities.Add(ability);
    }

    public void OnUpdate()
    {
        for (int i = 0; i < Abilities.Count; ++i)
        {
            Abilities[i].OnUpdate();
        }
        // Removal waits until after the loop, so no index shifts while abilities tick; an ability
        // flagged during its own tick is gone by the end of this update.
        Abilities.RemoveAll(ability => ability.Destroy);
    }

    public void OnFixedUpdate()
    {
        for (int i = 0; i < Abilities.Count; ++i)
        {
            Abilities[i].OnFixedUpdate();
        }
    }

    public bool ActivateAbility(string abilityName)
    {
        CAbility ability = null;
        for (int i = 0; i < Abilities.Count; ++i)
        {
            // If two abilities share a name, the first match wins.
            if (Abilities[i].GetProto().Name == abilityName)
            {
                ability = Abilities[i];
                break;
            }
        }

        if (ability == null)
        {
            CAbilityProto abilityProto = CGame.GameDB.GetProto<CAbilityProto>(abilityName);
            if (abilityProto == null)
            {
                CLog.Error("no ability proto {0} to activate on {1}", abilityName, OwnerEntity.GetProto());
                return false;
            }
            // The new ability adds itself to Abilities from its constructor, so a later call with
            // this name finds it instead of creating another.
            ability = abilityProto.Create(this);
        }

        return ability.Activate();
    }

    public void CancelAllAbilities()
    {
        for (int i = 0; i < Abilities.Count; ++i)
        {
            Abilities[i].Cancel();
        }
    }

    public void CancelExclusiveAbilities()
    {
        for (int i = 0; i < Abilities.Count; ++i)
        {
            if (Abilities[i].IsRunning && Abilities[i].GetProto().Exclusive)
            {
                Abilities[i].Cancel();
            }
        }
    }

    public bool IsAnyAbilityInState(eAbilityState state)
    {
        for (int i = 0; i < Abilities.Count; ++i)
        {
            if (Abilities[i].State == state)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsRunningAbilityOfType<T>() where T : CAbility
    {
        for (int i = 0; i < Abilities.Count; ++i)
        {
            // The is test also matches subclasses of T.
            if (Abilities[i] is T && Abilities[i].IsRunning)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsRunningHigherPriorityExclusiveAbility(int priority)
    {
        for (int i = 0; i < Abilities.Count; ++i)
        {
            // Only a strictly higher priority counts: a running exclusive ability at priority 3
            // blocks a request at 2, but one at 2 does not block 2.
            if (Abilities[i].IsRunning && Abilities[i].GetProto().Exclusive && Abilities[i].GetProto().Priority > priority)
            {
                return true;
            }
        }
        return false;
    }
}
